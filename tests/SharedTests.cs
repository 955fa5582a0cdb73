using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalmebex.PhonoWriter.Core.Enumerations;
using Jalmebex.PhonoWriter.Shared;
using Jalmebex.PhonoWriter.Shared.Managers;
using Jalmebex.PhonoWriter.Shared.Predictions;
using Jalmebex.PhonoWriter.Shared.Predictions.Providers;
using Xunit;

namespace Jalmebex.PhonoWriter.Tests
{
    public class SharedTests
    {
        private readonly TestApp _app = TestApp.Instance;

        private static PredictionsRequest Ask(string text, int classic, int fuzzy = 0, string context = "", int total = 0) => new PredictionsRequest
        {
            Text = text, Context = context, Language = LanguagesEnum.French,
            ClassicPredictionsNumber = classic, FuzzyPredictionsNumber = fuzzy, TotalPredictionsNumber = total
        };

        [Theory]
        [InlineData("bonj", 5, 0, "bonjour")] // classic: words starting with the input, most used first
        [InlineData("bjr", 5, 0, "bonjour")] // an alternative's text predicts its word
        [InlineData("fonetik", 0, 3, "phonétique")] // fuzzy: same phonetic key
        public void PredictionsService_predicts_from_the_dictionary(string text, int classic, int fuzzy, string first)
        {
            var response = _app.PredictionsService.Request(1, Ask(text, classic, fuzzy));

            Assert.Equal(text, response.Input);
            Assert.Equal(first, response.Predictions.First());
            Assert.True(response.Predictions.Count <= classic + fuzzy);
        }

        [Fact]
        public void UpdateRelationship_learns_pairs_the_relationship_predictor_offers()
        {
            var french = _app.LanguagesManager.GetLanguage(LanguagesEnum.French);
            var pairs = _app.DatabaseController.PairsController;
            int je = french.Words.Find(w => w.Text == "je").Id, phonetique = french.Words.Find(w => w.Text == "phonétique").Id;
            int count = pairs.ResearchByFirstWord(french.Words.Find(w => w.Id == je)).Count;

            _app.PredictionsService.UpdateRelationship(french, "Je", "phonétique");
            _app.PredictionsService.UpdateRelationship(french, "je", "phonétique");
            _app.PredictionsService.UpdateRelationship(french, "je", "xyzzy"); // not a word: nothing learned

            Assert.Equal(2, pairs.Get(je, phonetique).Occurrence);
            Assert.Equal(count + 1, pairs.ResearchByFirstWord(french.Words.Find(w => w.Id == je)).Count);
            var next = _app.PredictionsService.Request(1, Ask("", 0, context: "alors je ", total: 10)).Predictions;
            Assert.Equal("vais", next[0]);
            Assert.Contains("phonétique", next);
            // while a word is typed, only the pairs completing it are kept
            Assert.DoesNotContain("vais", _app.PredictionsService.Request(1, Ask("je", 5, context: "je", total: 5)).Predictions);
        }

        [Fact]
        public void Configuration_defaults_then_save_and_load()
        {
            string path = Path.Combine(_app.Constants.LOCAL_APP_PATH, "configuration-test.xml");
            var configuration = Configuration.Open<Configuration>(path);
            Assert.Equal(("0", 5, 1, true, true, false), (configuration.Version, configuration.ClassicPredictionsNumber, configuration.Dictionary, configuration.ShowEditor, configuration.UseArrowKeys, configuration.CheckForUpdatesAtStartup));

            int changed = 0;
            configuration.ConfigurationChanged += (sender, e) => changed++;
            configuration.Version = "2.3.0";
            configuration.FuzzyPredictionNumber = 7;
            configuration.VoiceName = "Thomas (fr)";
            configuration.Dictionary = 0;
            configuration.Save();

            var loaded = Configuration.Open<Configuration>(path);
            Assert.Equal(1, changed);
            Assert.Equal(("2.3.0", 7, "Thomas (fr)", 1), (loaded.Version, loaded.FuzzyPredictionNumber, loaded.VoiceName, loaded.Dictionary));
        }

        [Fact]
        public void Serializer_round_trips_on_one_line()
        {
            var serializer = new Serializer(typeof(PredictionsRequest));
            string line = serializer.Serialize(Ask("été\nhiver", 3, 2, "l'été", 4));
            var request = (PredictionsRequest)serializer.Deserialize(line);

            Assert.DoesNotContain('\n', line);
            Assert.Equal(("été\nhiver", "l'été", LanguagesEnum.French, 3, 2, 4), (request.Text, request.Context, request.Language, request.ClassicPredictionsNumber, request.FuzzyPredictionsNumber, request.TotalPredictionsNumber));
        }

        private class SlowProvider : PredictionsProvider
        {
            public override async Task<List<string>> Request(PredictionsRequest request, CancellationToken cancellationToken)
            {
                await Task.Delay(request.Text == "bon" ? 500 : 10);
                return new List<string> { request.Text + "!" };
            }
        }

        [Fact]
        public async Task PredictionsProvidersManager_concatenates_providers_and_drops_outdated_requests()
        {
            var manager = new PredictionsProvidersManager();
            var found = new List<PredictionsFoundArgs>();
            manager.PredictionsFound += (sender, e) => found.Add(e);
            manager.AddProvider("localhost", new LocalProvider(_app.PredictionsService));
            manager.AddProvider("slow", new SlowProvider());
            manager.AddProvider("127.0.0.1:1", new RemoteProvider("127.0.0.1", 1)); // unreachable: no predictions

            var outdated = manager.Request("", "bon", "bon", LanguagesEnum.French, 5, 0, 0, 5);
            await manager.Request("", "bonj", "bonj", LanguagesEnum.French, 5, 0, 0, 5);
            await outdated;

            var args = Assert.Single(found);
            Assert.Equal("bonj", args.Input);
            Assert.Equal(new[] { "bonjour", "bonj!" }, args.Predictions);
        }
    }
}
