namespace Jalmebex.PhonoWriter.Core.Services.Log
{
    /// <summary>
    /// Named logger writing through a <see cref="LogService"/>.
    /// </summary>
    public class Log
    {
        private readonly LogService _service;
        private readonly string _name;

        public Log(LogService service, string name)
        {
            _service = service;
            _name = name;
        }

        public void Debug(string format, params object[] args) => Write("DEBUG", format, args);

        public void Error(string format, params object[] args) => Write("ERROR", format, args);

        public void Info(string format, params object[] args) => Write("INFO", format, args);

        private void Write(string level, string format, object[] args)
        {
            _service.Write(level, _name, args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
