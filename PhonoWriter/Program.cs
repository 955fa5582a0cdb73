using AppKit;
using Jalmebex.PhonoWriter.Mac;
using Jalmebex.PhonoWriter.Shared.Services.SpyService;

namespace Jalmebex.PhonoWriter.Mac
{
    static class MainClass
	{
		static void Main(string[] args)
		{
			NSApplication.Init();
			NSApplication.Main(args);
		}
    }
}
