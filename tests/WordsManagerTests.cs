using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AppKit;
using Jalmebex.PhonoWriter.Core.Database.Models;
using Jalmebex.PhonoWriter.Mac;
using Xunit;

namespace Jalmebex.PhonoWriter.Tests
{
    // Modal windows, driven while their loop runs
    public class WordsManagerTests : AppTest
    {
        public WordsManagerTests(AppFixture fixture) : base(fixture) { }

        private Language French => App.LanguagesManager.GetLanguage(1);

        private string Custom(string file) => Path.Combine(App.Constants.IMAGES_CUSTOM_PATH, file);

        private static WordsTableView Words => Host.Find<WordsTableView>("WordsTV");

        private static void Search(string text)
        {
            Host.Type("{activate:PhonoWriter}{menu:showWordsManager:}");
            Host.Enter("SearchTextField", text);
        }

        private System.Collections.Generic.List<string> Predict(string text)
        {
            Host.Run(() =>
            {
                App.MainViewController.Editor.Value = string.Empty;
                App.MainWindow.Activate();
                App.PredictionsWindowController.PredictionsDefinition = App.PredictionsWindowController.PredictionsPicture = true;
            });
            Host.Type(text);
            return Predictions;
        }

        [Fact]
        public void WordsAreSearchedAddedEditedAndRemoved()
        {
            Search("zorglub");
            Host.Click("AddEditButton");
            Assert.Equal("zorglub", Words.SelectedWord.Text);
            Host.EndEditing("WordsTV", 0, "BalancingColumn", "12");
            Assert.Contains("Alert: Wrong format value | Please enter a correct value.", Screen(() => Host.EndEditing("WordsTV", 0, "BalancingColumn", "douze")));
            Host.Click("AlternativeAddBtn");
            Host.EndEditing("AlternateWordTV", 0, "AlternativeColumn", "zrglb");
            Host.Enter("DefinitionTextView", "Un mot inventé.");
            var picture = Path.Combine(AppFixture.NewHome(), "z.png");
            File.WriteAllText(picture, "png");
            Host.ChooseFile(picture);
            Host.Click("ChangePictureButton");
            Host.Type("{close}");

            Assert.Contains("Zorglub", Predict("zrglb"));
            Host.Select("PredictionsTableView", Predictions.IndexOf("Zorglub"));
            Assert.Equal("Un mot inventé.", Outlet<NSTextView>(App.PredictionsViewController, "DefinitionTextView").Value);

            App.LanguagesManager.Initialize();
            Search("zorglub");
            var word = Words.SelectedWord;
            Assert.Equal((12, "Un mot inventé.", "zrglb"), (word.Occurrence, word.GetDefinition().Text, French.Alternatives.Single(a => a.Word == word.Id).Text));
            var file = Custom(Host.Find<WordImageView>("ImageView").Image.Name);
            Assert.Equal("png", File.ReadAllText(file));
            Host.AnswerAlert(0);
            Host.Click("RemoveButton");
            Host.Type("{close}");
            Search("zorglub");
            Assert.Equal(0, Words.RowCount);
            Assert.False(File.Exists(file));
            Host.Type("{close}");
        }

        [Fact]
        public void APictureFoundForTheWordBecomesItsPicture()
        {
            var folder = AppFixture.NewHome();
            File.WriteAllText(Path.Combine(folder, "nous.png"), "nous");
            File.WriteAllText(Path.Combine(folder, "elle.png"), "elle");
            using var server = Process.Start(new ProcessStartInfo("python3", $"{AppContext.BaseDirectory}/../../../../stubs/web/server.py 0 none none {folder}") { RedirectStandardOutput = true });
            Environment.SetEnvironmentVariable("PHONOWRITER_IMAGES_URL", "http://127.0.0.1:" + server.StandardOutput.ReadLine().Split(' ')[1]);
            try
            {
                Search("nous");
                Host.Click("SearchPictureButton");
                Host.DoubleClick("PicturesTableView", 0);
                Assert.Equal("nous", File.ReadAllText(Custom(Host.Find<WordImageView>("ImageView").Image.Name)));
                Host.Type("{close}");

                Predict("ell");
                Host.Select("PredictionsTableView", Predictions.IndexOf("Elle"));
                Host.Click("BtnAddImage");
                Host.DoubleClick("PicturesTableView", 0);
                Assert.Equal("elle", File.ReadAllText(Custom(Outlet<WordImageView>(App.PredictionsViewController, "PictoImageView").Image.Name)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONOWRITER_IMAGES_URL", null);
                server.Kill();
            }
        }

        [Fact]
        public void TextLearningCreatesTheWordsAndLearnsThePairs()
        {
            Assert.DoesNotContain(French.Words, w => w.Text == "content");
            Host.Type("{activate:PhonoWriter}{menu:showTextLearner:}");
            Host.Enter("TextView", "je suis content");
            Assert.Equal("3 words, 2 pairs", Host.Find<NSTextField>("StatsTextField").StringValue);
            Assert.Contains("Alert: Text learning | The words and pairs of the text have been learned.", Screen(() => Host.Click("Button_Clicked:")));
            Host.Type("{close}");

            int Id(string text) => French.Words.Single(w => w.Text == text).Id;
            Assert.NotNull(App.DatabaseController.PairsController.Get(Id("je"), Id("suis")));
            Assert.NotNull(App.DatabaseController.PairsController.Get(Id("suis"), Id("content")));
        }
    }
}
