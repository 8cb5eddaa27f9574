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
            return RunWith(InstallFolder, storage, null, commands);
        }

        /// <summary>
        /// Runs the app installed in that folder, its network pointed at the Facebook stand-in
        /// when facebookUrl is given.
        /// </summary>
        public static string RunWith(string installFolder, string storage, string facebookUrl, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(installFolder, "ChristmasQuotes.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            start.Environment["PHONE_STORAGE"] = storage;
            if (facebookUrl != null)
            {
                start.Environment["FACEBOOK_URL"] = facebookUrl;
            }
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

        /// <summary>
        /// A copy of the app's install folder whose ChristmasQuotes.xml holds these quotes.
        /// </summary>
        public static string Install(string quotes)
        {
            string folder = Directory.CreateTempSubdirectory("install").FullName;
            foreach (string file in Directory.GetFiles(InstallFolder, "ChristmasQuotes.*"))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            Directory.CreateDirectory(Path.Combine(folder, "Properties"));
            File.Copy(Path.Combine(InstallFolder, "Properties", "WMAppManifest.xml"), Path.Combine(folder, "Properties", "WMAppManifest.xml"));
            File.WriteAllText(Path.Combine(folder, "ChristmasQuotes.xml"), quotes);
            return folder;
        }
    }
}
