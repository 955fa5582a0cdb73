using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Jalmebex.PhonoWriter.Mac;
using Jalmebex.PhonoWriter.Shared.Predictions;
using Jalmebex.PhonoWriter.Shared.Predictions.Providers;
using Xunit;

namespace Jalmebex.PhonoWriter.Tests
{
    /// <summary>
    /// The spy on the pretend editor (the other application of the stand-in host)
    /// </summary>
    public class SpyTests : AppTest
    {
        public SpyTests(AppFixture fixture) : base(fixture)
        {
            StartInAnEmptyOtherApplication();
        }

        private class Probe : PredictionsProvider
        {
            public PredictionsRequest Last;

            public override Task<List<string>> Request(PredictionsRequest request, CancellationToken cancellationToken)
            {
                Last = request;
                return Task.FromResult(new List<string>());
            }
        }

        [Fact]
        public void TypingInTheOtherApplicationListsPredictions()
        {
            Host.Type("dis bonj");
            Assert.Contains("bonjour", Predictions);
            Assert.False(App.SpyService.IsUsingBufferFallBack());

            // a tap the system disabled after a slow callback is enabled again
            Host.Run(Host.TimeOutTaps);
            Host.Type(". Bonj");
            Assert.Contains("Bonjour", Predictions);
            Assert.All(Predictions, p => Assert.True(char.IsUpper(p[0])));
        }

        [Fact]
        public void WordAndSpaceRequestTheNextWordFromTheRelationshipPredictor()
        {
            var probe = new Probe();
            App.PredictionsProvidersManager.AddProvider("probe", probe);
            try
            {
                Host.Type("je ");
            }
            finally
            {
                App.PredictionsProvidersManager.RemoveProvider("probe");
            }

            Assert.Equal(("je", "je ", ""), (probe.Last.PreviousWord, probe.Last.Context, probe.Last.Text));
            var language = App.LanguagesManager.GetLanguage(App.Configuration.Dictionary);
            var expected = new MacRelationshipPredictor().Predict("", "je ", App.Configuration.NextWordPredictionsNumber, language, new ParallelOptions());
            Assert.Equal(expected.Select(p => p.Text), Predictions);
        }

        [Fact]
        public void KeysChooseMoveAndClearWhileBlockedKeysStayOutOfTheOtherApplication()
        {
            Host.Type("dis bonj");
            Host.Type("{F1}");
            Assert.Equal("dis bonjour ", Host.OtherApplicationText());

            Host.Type("bo");
            var (first, last) = (Predictions[0], Predictions.Count - 1);
            Assert.True(last > 0);
            Host.Type("{Shift+Down}");
            Assert.Equal(0, PredictionsTable.SelectedRow);
            Host.Type("{Shift+Up}");
            Assert.Equal(last, PredictionsTable.SelectedRow);
            Host.Type("{Shift+Down}");
            Host.Type("{Return}{Down}{F12}");
            Assert.Equal("dis bonjour bo", Host.OtherApplicationText());
            Host.Type("{Shift+Return}");
            Assert.Equal($"dis bonjour {first} ", Host.OtherApplicationText());

            Host.Type("bo");
            Host.Type("{Escape}");
            Assert.Equal(0, PredictionsTable.RowCount);
            Host.Type("{Return}");
            Assert.Equal($"dis bonjour {first} bo\n", Host.OtherApplicationText());

            Host.Run(() =>
            {
                App.MainViewController.Editor.Value = string.Empty;
                App.MainWindow.Activate();
            });
            Host.Type("bo");
            Host.Type("{Shift+Down}");
            Assert.Equal(0, PredictionsTable.SelectedRow);
        }

        [Fact]
        public void FollowCaretMovesThePredictionsWindowBesideTheCaretOnScreen()
        {
            var (window, screens) = (App.PredictionsWindowController.Window, NSScreen.Screens);
            App.Configuration.FollowCaret = true;
            try
            {
                Host.Type("dis bonj");
                // The caret's character is the 8th of the first line: 8 px wide characters from x 20, 16 px high lines from y 100
                Assert.Equal((76 - 10, 900 - 100 - window.Frame.Height - 40), (window.Frame.X, window.Frame.Y));

                Host.Type(new string('x', 200) + " bonj");
                Assert.Equal(1440 - window.Frame.Width, window.Frame.X);

                // on a second screen at the right of the first one, beside the 218th character
                NSScreen.Screens = new[] { screens[0], new NSScreen { Frame = new CGRect(1440, 0, 1920, 1080) } };
                Host.Type(" bonj");
                Assert.Equal(20 + 8 * 217 - 10, window.Frame.X);
            }
            finally
            {
                App.Configuration.FollowCaret = false;
                NSScreen.Screens = screens;
            }
        }

        [Fact]
        public void ApplicationSwitchClearsThePredictionsAndTheShortcutTogglesTheWindow()
        {
            Host.Type("bonj");
            Host.Type("{activate:PhonoWriter}");
            Assert.NotEqual(0, PredictionsTable.RowCount);
            Host.Type("{activate:TextEdit}");
            Assert.Equal(0, PredictionsTable.RowCount);

            var window = App.PredictionsWindowController.Window;
            Host.Type("{Command+Option+P}");
            Assert.False(window.IsVisible);
            Host.Type("{Command+Option+P}");
            Assert.True(window.IsVisible);
            Assert.Equal("bonj", Host.OtherApplicationText());
        }

        [Fact]
        public void UnreadableTextStillPredictsThroughTheTypingBuffer()
        {
            Host.OtherApplicationReadable = false;
            try
            {
                Host.Type("dis bonj");
                Assert.True(App.SpyService.IsUsingBufferFallBack());
                Assert.Contains("bonjour", Predictions);
                Host.Type("{F1}");
                Assert.Equal("dis bonjour ", Host.OtherApplicationText());
            }
            finally
            {
                Host.OtherApplicationReadable = true;
            }
        }
    }
}
