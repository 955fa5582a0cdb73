using Jalmebex.PhonoWriter.Shared.Classes;
using Jalmebex.PhonoWriter.Shared.Services.SpyService.Processes;

namespace Jalmebex.PhonoWriter.Mac
{
    public class Default : Jalmebex.PhonoWriter.Shared.Services.SpyService.Processes.Default
    {
        public Default() : base()
        {

        }
    }
}
