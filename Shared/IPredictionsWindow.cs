using System;
using System.Collections.Generic;
using Jalmebex.PhonoWriter.Shared.Windows;

namespace Jalmebex.PhonoWriter.Shared
{
    /// <summary>
    /// The floating list of predictions.
    /// </summary>
    public interface IPredictionsWindow : IWindow
    {
        event EventHandler<string> PredictionSelected;
        event EventHandler<string> SelectionDidChange;

        string DefinitionsFont { get; set; }
        int DefinitionsFontSize { get; set; }
        string PredictionsFont { get; set; }
        int PredictionsFontSize { get; set; }
        string SelectedPrediction { get; }
        bool Shortcuts { get; set; }

        void Clear();
        void SelectNext();
        void SelectPrevious();
        void SetPredictions(List<string> predictions);
        void SetTopmost(bool topmost);
    }
}
