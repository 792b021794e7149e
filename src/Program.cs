/*
 * Hosts FileServerStartup on every host name at the configured port until Enter is pressed, then
 * disposes the server. If startup fails, the error and its inner exceptions are logged before
 * waiting for Enter.
 */
using log4net;
using Microsoft.Owin.Hosting;
using System;

namespace jQueryTrainingFileServer
{
    public class Program
    {
        static void Main(string[] args)
        {
            log4net.Config.XmlConfigurator.Configure();

            ILog logger = LogManager.GetLogger("Main");

            string listeningOnUrl = String.Format("http://*:{0}", Properties.Settings.Default.SettingsPort);

            IDisposable server = null;

            try
            {
                server = WebApp.Start<FileServerStartup>(listeningOnUrl);

                logger.InfoFormat("File Server Listening at: {0}", listeningOnUrl);

                Console.ReadLine();
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("Application Error: {0}", ex.Message);
                logger.ErrorFormat(ex.StackTrace);

                // Walks the whole inner exception chain, logging each exception at debug level.
                while (ex.InnerException != null)
                {
                    logger.DebugFormat("---- INNER EXCEPTION ---");
                    ex = ex.InnerException;
                    logger.DebugFormat(ex.Message);
                    logger.DebugFormat(ex.StackTrace);
                }

                Console.ReadLine();
            }
            finally
            {
                // The server is still null when WebApp.Start throws, so there is nothing to
                // dispose.
                if (server != null)
                {
                    server.Dispose();
                }
            }
        }
    }
}
