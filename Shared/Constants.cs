using System;
using System.IO;

namespace Jalmebex.PhonoWriter.Shared
{
    /// <summary>
    /// Paths and settings of the application; platforms override where their files are.
    /// </summary>
    public class Constants
    {
        public string COLOR = "#1565C0";

        /// <summary>
        /// Port of the predictions server other PhonoWriter clients connect to (PHONOWRITER_SERVER_PORT overrides it).
        /// </summary>
        public int SERVER_PORT = int.TryParse(Environment.GetEnvironmentVariable("PHONOWRITER_SERVER_PORT"), out var port) ? port : 5720;

        /// <summary>
        /// Requests a client may have waiting before the server stops taking its new ones.
        /// </summary>
        public int SERVER_MAX_INCOMPLETE_REQUESTS = 5;

        /// <summary>
        /// Milliseconds the server waits for a newer request before answering one.
        /// </summary>
        public int SERVER_MIN_TIME_BETWEEN_REQUESTS = 50;

        public virtual string LOCAL_APP_PATH => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "PhonoWriter");

        public virtual string COMMON_APP_PATH => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PhonoWriter");

        public string IMAGES_CUSTOM_PATH => Path.Combine(LOCAL_APP_PATH, "Images");

        public string CONFIGURATION_FILE => Path.Combine(LOCAL_APP_PATH, "configuration.xml");

        public string LOG_FILE => Path.Combine(LOCAL_APP_PATH, "phonowriter.log");

        public string DATABASE_USER_FILE => Path.Combine(LOCAL_APP_PATH, DATABASE_FILE_NAME);

        public virtual string RESOURCES_PATH => Path.Combine(AppContext.BaseDirectory, "Resources");

        public virtual string IMAGES_PATH => Path.Combine(RESOURCES_PATH, "Images");

        public virtual string ENGINES_DIRECTORY_PATH => AppContext.BaseDirectory;

        public virtual string DATABASE_FILE_NAME => "dictionaries_v2.db";

        public virtual string DATABASE_FILE => Path.Combine(RESOURCES_PATH, DATABASE_FILE_NAME);
    }
}
