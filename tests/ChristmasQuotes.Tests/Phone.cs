using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ChristmasQuotes.Tests
{
    /// <summary>
    /// Starts the app on the phone stand-in, as `dotnet run --project src` does, types the
    /// commands on its standard input and gives back what the phone printed.
    /// </summary>
    public static class Phone
    {
        public static string InstallFolder => Path.GetDirectoryName(typeof(App).Assembly.Location);

        public static string Run(string storage, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(InstallFolder, "ChristmasQuotes.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            start.Environment["PHONE_STORAGE"] = storage;
            using (var phone = Process.Start(start))
            {
                phone.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
                phone.StandardInput.Close();
                string output = phone.StandardOutput.ReadToEnd();
                phone.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// The screens the phone printed, one for the start and one after each command.
        /// </summary>
        public static string[] Screens(string output)
        {
            return output.Split("== /").Skip(1).Select(screen => "/" + screen).ToArray();
        }

        public static string NewStorage()
        {
            return Directory.CreateTempSubdirectory("phone").FullName;
        }
    }
}
