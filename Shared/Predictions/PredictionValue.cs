namespace Jalmebex.PhonoWriter.Shared.Predictions
{
    /// <summary>
    /// A predicted word with its weight.
    /// </summary>
    public class PredictionValue
    {
        public PredictionValue(string text, float value, PredictionType type)
        {
            Text = text;
            Value = value;
            Type = type;
        }

        public string Text { get; }

        public float Value { get; }

        public PredictionType Type { get; }
    }
}
