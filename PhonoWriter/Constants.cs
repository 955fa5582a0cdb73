/*
 * Mac values for Shared.Constants: a shared application folder, engine and resource folders inside
 * the app bundle, and the dictionary database file, which resolves to Resources/dictionaries_v2.db
 * in the bundle.
 */
using System.IO;

using AppKit;
using Foundation;

using Jalmebex.PhonoWriter.Core.Database.Controllers;
using Jalmebex.PhonoWriter.Shared;
using System.Xml.Serialization;

namespace Jalmebex.PhonoWriter.Mac
{
    public class Constants : Shared.Constants
    {
        /// <summary>
        /// Declared with new, so code holding a Shared.Constants reference sees the base COLOR, not
        /// this NSColor.
        /// </summary>
        public new NSColor COLOR = NSColor.FromRgb(21, 101, 192);

        public override string COMMON_APP_PATH => "/Users/Shared/PhonoWriter";

        public override string ENGINES_DIRECTORY_PATH => Path.Combine(NSBundle.MainBundle.BundlePath, "Contents", "MonoBundle");

        public override string IMAGES_PATH => Path.Combine(RESOURCES_PATH, "Images");

        public override string RESOURCES_PATH => Path.Combine(NSBundle.MainBundle.BundlePath, "Contents", "Resources");

        public override string DATABASE_FILE_NAME => "dictionaries_v2.db";

        public override string DATABASE_FILE => Path.Combine(this.RESOURCES_PATH, this.DATABASE_FILE_NAME);
    }
}
