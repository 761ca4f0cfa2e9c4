// Stand-in for Squirrel.Windows (app update library), which the package registry does not serve.
// Only what App.CheckForUpdates calls: read the RELEASES list at the update URL, pick the releases newer
// than the running program, download the newest package into "packages" next to the program and check it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Squirrel
{
    /// <summary>
    /// One line of RELEASES: "SHA1 FILENAME SIZE".
    /// </summary>
    public class ReleaseEntry
    {
        private static readonly Regex VersionInName = new Regex(@"-(\d+(\.\d+){1,3})(-full)?\.nupkg$", RegexOptions.IgnoreCase);

        public string SHA1 { get; private set; }
        public string Filename { get; private set; }
        public long Filesize { get; private set; }
        public Version Version { get; private set; }

        /// <summary>
        /// Returns null for a line that is no full package with a version in its name.
        /// </summary>
        public static ReleaseEntry Parse(string line)
        {
            var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            long size;
            if (parts.Length != 3 || !long.TryParse(parts[2], out size))
                return null;
            var match = VersionInName.Match(parts[1]);
            if (!match.Success)
                return null;
            return new ReleaseEntry { SHA1 = parts[0], Filename = parts[1], Filesize = size, Version = new Version(match.Groups[1].Value) };
        }
    }

    public class UpdateInfo
    {
        public List<ReleaseEntry> ReleasesToApply { get; private set; }

        public UpdateInfo(List<ReleaseEntry> releasesToApply)
        {
            ReleasesToApply = releasesToApply;
        }
    }

    public class UpdateManager : IDisposable
    {
        private readonly Uri source;
        private readonly WebClient client = new WebClient();
        private UpdateInfo lastCheck;

        /// <param name="urlOrPath">folder with RELEASES and the packages: http/https/file URL or local path</param>
        public UpdateManager(string urlOrPath)
        {
            source = new Uri(urlOrPath.TrimEnd('/', '\\') + "/");
        }

        public async Task<UpdateInfo> CheckForUpdate()
        {
            string releases = await client.DownloadStringTaskAsync(new Uri(source, "RELEASES"));
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var current = Full(assembly.GetName().Version);
            var newer = releases.Split('\r', '\n')
                .Select(ReleaseEntry.Parse)
                .Where(entry => entry != null && Full(entry.Version) > current)
                .OrderBy(entry => Full(entry.Version))
                .ToList();
            lastCheck = new UpdateInfo(newer);
            return lastCheck;
        }

        /// <summary>
        /// Downloads the newest release of the last check (checks first if needed); null if there is none.
        /// </summary>
        public async Task<ReleaseEntry> UpdateApp()
        {
            var info = lastCheck ?? await CheckForUpdate();
            var release = info.ReleasesToApply.LastOrDefault();
            if (release == null)
                return null;

            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "packages");
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, release.Filename);
            await client.DownloadFileTaskAsync(new Uri(source, release.Filename), target);

            string sha1;
            using (var hash = SHA1.Create())
            using (var stream = File.OpenRead(target))
                sha1 = BitConverter.ToString(hash.ComputeHash(stream)).Replace("-", "");
            long size = new FileInfo(target).Length;
            if (size != release.Filesize || !string.Equals(sha1, release.SHA1, StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(target);
                throw new InvalidDataException("Package " + release.Filename + " does not match RELEASES (size " + size + ", SHA1 " + sha1 + ").");
            }
            return release;
        }

        public void Dispose()
        {
            client.Dispose();
        }

        // 1.2.3 and 1.2.3.0 are the same release
        private static Version Full(Version v)
        {
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }
    }
}
