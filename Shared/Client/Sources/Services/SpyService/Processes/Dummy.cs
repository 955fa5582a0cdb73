/*
 * Implements a spy process that does nothing: each text query returns an empty string, and each
 * key, mouse or replace call has an empty body. It can therefore be used wherever an ISpyProcess
 * is expected without reading or changing anything.
 */
using Jalmebex.PhonoWriter.Shared.Classes;
using Jalmebex.PhonoWriter.Shared.Services.SpyService;

namespace Jalmebex.PhonoWriter.Client.Sources.Services.SpyService.Processes
{
    public class Dummy : SpyProcess, ISpyProcess
    {
        public string Click()
        {
            return string.Empty;
        }

        public string DoubleClick()
        {
            return string.Empty;
        }

        public string GetPreviousWord()
        {
            return string.Empty;
        }

        public void KeyDown(object e)
        { }

        public string KeyPress(object e)
        {
            return string.Empty;
        }

        public string KeyUp(object e)
        {
            return string.Empty;
        }

        public void MouseDown(object e)
        { }

        public void MouseMove(object e)
        { }

        public void MouseUp(object e)
        { }

        /// <summary>
        /// All three arguments are ignored, so no text is ever replaced.
        /// </summary>
        public void Replace(FetchTypeEnum fetchType, string text, string prediction)
        { }

        public string Selection()
        {
            return string.Empty;
        }
    }
}
