namespace Jalmebex.PhonoWriter.Shared.Predictions
{
    /// <summary>
    /// What predicted a word.
    /// </summary>
    public enum PredictionType
    {
        CLASSIC,
        FUZZY,
        PHONETIC,
        RELATIONSHIP,
        Completion,
        Correction
    }
}
