/*
 * Mac-specific settings built on Shared.Configuration and serialized under the XML root
 * Configuration in namespace ClientMac. The path constructor seeds all three font names and sizes
 * from the system user font. Verify later refills any blank font name with that same font.
 */
using System.Collections.Generic;
using AppKit;
using Jalmebex.PhonoWriter.Shared;
using System.Xml.Serialization;

namespace Jalmebex.PhonoWriter.Mac
{
    [XmlRoot("Configuration", Namespace = "ClientMac")]
    public class Configuration : Shared.Configuration, IConfiguration
    {
        public List<string> Providers { get; set; } = new List<string>();

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; this one sets none of the
        /// defaults the path constructor applies.
        /// </summary>
        public Configuration()
        {
        }

        public Configuration(string path) : base(path)
        {
            Font = NSFont.UserFontOfSize(NSFont.SystemFontSize).FontName;
            FontSize = (int)NSFont.SystemFontSize;

            DefinitionsFont = NSFont.UserFontOfSize(NSFont.SystemFontSize).FontName;
            DefinitionsFontSize = (int)NSFont.SystemFontSize;

            PredictionsFont = NSFont.UserFontOfSize(NSFont.SystemFontSize).FontName;
            PredictionsFontSize = (int)NSFont.SystemFontSize;


            VoiceSpeed = 200;
            VoiceVolume = 0.5f;
        }

        /// <summary>
        /// Only font names are repaired here; font sizes, voice settings and Providers are left as
        /// they were loaded.
        /// </summary>
        public override void Verify()
        {
            string fontName = NSFont.UserFontOfSize(NSFont.SystemFontSize).FontName;
            if (string.IsNullOrWhiteSpace(Font))
            {
                Font = fontName;
            }
            if (string.IsNullOrWhiteSpace(DefinitionsFont))
            {
                DefinitionsFont = fontName;
            }
            if (string.IsNullOrWhiteSpace(PredictionsFont))
            {
                PredictionsFont = fontName;
            }
        }
    }
}
