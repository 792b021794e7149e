/*
 * Serves static files over OWIN, with default documents and directory listings, from the directory
 * two levels above the working directory. Configuration finds that directory, logs it, and passes
 * it through TransformPath. TransformPath rejects a path on another drive letter and removes the
 * drive prefix before PhysicalFileSystem gets it.
 */
using log4net;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;
using Owin;
using System;
using System.IO;

namespace jQueryTrainingFileServer
{
    public class FileServerStartup
    {
        static ILog logger = LogManager.GetLogger("FileServerStartup");

        public void Configuration(IAppBuilder appBuilder)
        {
            // Takes the grandparent of the working directory, so "C:\Site\bin\Debug" gives
            // "C:\Site". The working directory must be at least two levels below its root.
            string siteDirectory = Directory.GetParent(Environment.CurrentDirectory).Parent.FullName;

            logger.InfoFormat("File Server Target Directory: {0}", siteDirectory);
            siteDirectory = TransformPath(siteDirectory);
            logger.InfoFormat("File Server Transformed Directory: {0}", siteDirectory);

            appBuilder.UseFileServer(new FileServerOptions
            {
                FileSystem = new PhysicalFileSystem(siteDirectory),
                EnableDefaultFiles = true,
                EnableDirectoryBrowsing = true
            });            
        }

        private string TransformPath(string path)
        {
            // Compares only the uppercased first characters, so "c:\" and "C:\" count as the same
            // drive.
            char currentDirectoryDrive = Char.ToUpper(Environment.CurrentDirectory[0]);
            char pathDrive = Char.ToUpper(path[0]);

            if (pathDrive != currentDirectoryDrive)
            {
                throw new Exception("The target path must be on the same drive as the file server application.");
            }

            // Strips the drive ("X:") of the path's root, if it has one, and uses forward slashes,
            // e.g. "C:\Site\Pages" becomes "/Site/Pages" and "/Site/Pages" stays as it is.
            return path.Substring(Path.GetPathRoot(path).TrimEnd(Path.DirectorySeparatorChar).Length)
                       .Replace("\\", "/");
        }
    }
}
