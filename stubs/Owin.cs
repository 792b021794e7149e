// Stand-in for the OWIN packages, which NuGet does not serve here: only the members this program
// calls, serving with System.Net.HttpListener.
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;
using Owin;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace Owin
{
    public interface IAppBuilder
    {
        Action<HttpListenerContext> Handler { get; set; }
    }

    public static class FileServerExtensions
    {
        static readonly string[] DefaultFileNames = { "default.htm", "default.html", "index.htm", "index.html" };

        public static IAppBuilder UseFileServer(this IAppBuilder builder, FileServerOptions options)
        {
            // Unlike Katana's UseFileServer, which adds middleware to a pipeline, this stub
            // replaces the builder's single handler, so a later call drops an earlier one.
            builder.Handler = context => Serve(options, context);
            return builder;
        }

        static void Serve(FileServerOptions options, HttpListenerContext context)
        {
            string requestPath = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            string path = Path.Combine(options.FileSystem.Root, requestPath.TrimStart('/'));
            HttpListenerResponse response = context.Response;

            if (Directory.Exists(path))
            {
                if (!requestPath.EndsWith("/"))
                {
                    response.Redirect(context.Request.Url.AbsolutePath + "/");
                    return;
                }

                string defaultFile = DefaultFileNames.Select(name => Path.Combine(path, name)).FirstOrDefault(File.Exists);
                if (options.EnableDefaultFiles && defaultFile != null)
                {
                    path = defaultFile;
                }
                else if (options.EnableDirectoryBrowsing)
                {
                    string links = String.Concat(Directory.GetFileSystemEntries(path).OrderBy(entry => entry).Select(entry =>
                        String.Format("<a href=\"{0}{1}\">{0}{1}</a><br>", Uri.EscapeDataString(Path.GetFileName(entry)), Directory.Exists(entry) ? "/" : "")));
                    response.ContentType = "text/html; charset=utf-8";
                    response.Close(Encoding.UTF8.GetBytes("<html><body>" + links + "</body></html>"), true);
                    return;
                }
            }

            if (!File.Exists(path))
            {
                response.StatusCode = 404;
                return;
            }

            // Every extension gets a content type here, whereas Katana's static file middleware by
            // default does not serve files whose type it does not know.
            response.ContentType = MimeMapping.GetMimeMapping(path);
            response.Close(File.ReadAllBytes(path), true);
        }
    }
}

namespace Microsoft.Owin.FileSystems
{
    public class PhysicalFileSystem
    {
        public PhysicalFileSystem(string root)
        {
            if (!Directory.Exists(root))
            {
                throw new DirectoryNotFoundException(root);
            }

            Root = root;
        }

        public string Root { get; private set; }
    }
}

namespace Microsoft.Owin.StaticFiles
{
    public class FileServerOptions
    {
        public PhysicalFileSystem FileSystem { get; set; }
        public bool EnableDefaultFiles { get; set; }
        public bool EnableDirectoryBrowsing { get; set; }
    }
}

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        public static IDisposable Start<TStartup>(string url)
        {
            AppBuilder app = new AppBuilder();
            typeof(TStartup).GetMethod("Configuration").Invoke(Activator.CreateInstance<TStartup>(), new object[] { app });

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();

            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        app.Handler(context);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        // the listener was stopped, or the client went away
                    }
                }
            }) { IsBackground = true }.Start();

            return listener;
        }

        class AppBuilder : IAppBuilder
        {
            public Action<HttpListenerContext> Handler { get; set; }
        }
    }
}
