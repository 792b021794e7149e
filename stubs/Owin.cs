// Stand-in for the OWIN packages (Owin, Microsoft.Owin.Hosting, Microsoft.Owin.Host.HttpListener,
// Microsoft.Owin.StaticFiles, Microsoft.Owin.FileSystems), which NuGet does not serve here. It holds
// only the members this program calls, and serves the files with System.Net.HttpListener.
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
        void Use(Action<HttpListenerContext> handler);
    }

    public static class FileServerExtensions
    {
        static readonly string[] DefaultFileNames = { "default.htm", "default.html", "index.htm", "index.html" };

        public static IAppBuilder UseFileServer(this IAppBuilder builder, FileServerOptions options)
        {
            builder.Use(context => Serve(options, context));
            return builder;
        }

        static void Serve(FileServerOptions options, HttpListenerContext context)
        {
            string root = options.FileSystem.Root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string requestPath = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            string path = Path.GetFullPath(Path.Combine(root, requestPath.TrimStart('/')));
            bool inSite = (path + Path.DirectorySeparatorChar).StartsWith(root);
            HttpListenerResponse response = context.Response;

            if (inSite && Directory.Exists(path))
            {
                if (!requestPath.EndsWith("/"))
                {
                    response.Redirect(context.Request.Url.AbsolutePath + "/");
                    return;
                }

                string defaultFile = options.EnableDefaultFiles
                    ? DefaultFileNames.Select(name => Path.Combine(path, name)).FirstOrDefault(File.Exists)
                    : null;
                if (defaultFile != null)
                {
                    path = defaultFile;
                }
                else if (options.EnableDirectoryBrowsing)
                {
                    StringBuilder html = new StringBuilder("<html><body><h1>" + WebUtility.HtmlEncode(requestPath) + "</h1><ul>");
                    foreach (string entry in Directory.GetFileSystemEntries(path).OrderBy(entry => entry))
                    {
                        string name = Path.GetFileName(entry);
                        string slash = Directory.Exists(entry) ? "/" : "";
                        html.AppendFormat("<li><a href=\"{0}{1}\">{2}{1}</a></li>", Uri.EscapeDataString(name), slash, WebUtility.HtmlEncode(name));
                    }
                    html.Append("</ul></body></html>");
                    Write(response, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(html.ToString()));
                    return;
                }
            }

            if (!inSite || !File.Exists(path))
            {
                response.StatusCode = 404;
                return;
            }

            Write(response, MimeMapping.GetMimeMapping(path), File.ReadAllBytes(path));
        }

        static void Write(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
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
                throw new DirectoryNotFoundException("The site directory was not found: " + root);
            }

            Root = Path.GetFullPath(root);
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
            object startup = Activator.CreateInstance(typeof(TStartup));
            typeof(TStartup).GetMethod("Configuration").Invoke(startup, new object[] { app });

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();

            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return; // the listener was stopped
                    }

                    ThreadPool.QueueUserWorkItem(state => app.Handle(context));
                }
            }) { IsBackground = true }.Start();

            return listener;
        }

        class AppBuilder : IAppBuilder
        {
            Action<HttpListenerContext> handler = context => context.Response.StatusCode = 404;

            public void Use(Action<HttpListenerContext> handler)
            {
                this.handler = handler;
            }

            public void Handle(HttpListenerContext context)
            {
                try
                {
                    handler(context);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    context.Response.Abort(); // the client went away
                }
            }
        }
    }
}
