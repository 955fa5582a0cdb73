/*
 * A rule that pairs one or more class names with a method: Click, DoubleClick or None. Values are
 * fixed at construction and exposed read-only.
 */
namespace Jalmebex.PhonoWriter.Client.Sources.Services.SpyService.Rules
{
    class Rule
    {
        public enum Methods
        {
            Click,
            DoubleClick,
            None
        }

        private string[] classNames;
        public string[] ClassNames { get { return classNames; } }


        Methods method = Methods.Click;
        public Methods Method { get { return method; } }
        public Rule(string className)
            : this(new[] { className })
        {
        }

        public Rule(string[] classNames)
            : this(classNames, Methods.Click)
        {
        }
        public Rule(string[] classNames, Methods method)
        {
            // The array reference is stored as given, so later changes by the caller show through
            // ClassNames.
            this.classNames = classNames;
            this.method = method;
        }


    }
}
