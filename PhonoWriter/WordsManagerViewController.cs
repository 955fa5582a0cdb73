/*
 * Edits the words of the dictionary chosen in a combo box. Typing in the search field filters that
 * dictionary's words by prefix into WordsTV, and selecting a word fills the definition, picture
 * and alternatives panels. Table edits to words and alternatives are queued in two lists and
 * written by Save, which the window controller calls before Reset on close and which also runs
 * when definition editing ends. Adding, removing and re-picturing words, and adding or removing
 * alternatives, are written to the dictionary at once. Window is set by the owning window
 * controller and parents the wrong-format sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Foundation;
using AppKit;
using Jalmebex.PhonoWriter.Core;
using Jalmebex.PhonoWriter.Core.Database.Models;
using Jalmebex.PhonoWriter.Core.Enumerations;
using Jalmebex.PhonoWriter.Core.Models;
using Jalmebex.PhonoWriter.Core.Utils;
using Jalmebex.PhonoWriter.Shared;
using Jalmebex.PhonoWriter.Shared.Predictions.Algorithms.Fuzzy;
using Jalmebex.PhonoWriter.Shared.Utils;

namespace Jalmebex.PhonoWriter.Mac
{
    [Register("WordsManagerViewController")]
    public class WordsManagerViewController : NSViewController
    {
        /// <summary>
        /// Set when definition editing begins. Save writes the definition only while it is set and
        /// then clears it, and a search-field change clears it without saving.
        /// </summary>
        private bool _definitionChanged;
        public NSWindow Window;

        public new App App
        {
            get
            {
                return ((AppDelegate)NSApplication.SharedApplication.Delegate).App;
            }
        }

        private new Configuration Configuration
        {
            get
            {
                return (Configuration)Configuration;
            }
        }

        private bool HasSelection
        {
            get { return WordsTV.SelectedRowCount > 0; }
        }

        /// <summary>
        /// Read afresh on each access from the combo box's selected index, so changing the combo
        /// box redirects every later Create, Update and Delete, including those Save performs for
        /// edits queued earlier.
        /// </summary>
        private Core.Database.Models.Language Dictionary
        {
            get { return App.LanguagesManager.Languages[(int)DictionariesComboBox.SelectedIndex]; }
        }

        /// <summary>
        /// Current search results; the same list object is handed to WordsTV.Words, and a new list
        /// replaces it on each search.
        /// </summary>
        private List<Word> _words = new List<Word>();

        /// <summary>
        /// Words reported edited by WordsTV, appended without de-duplication, so a word edited
        /// twice is updated twice by Save.
        /// </summary>
        private List<Word> _wordsToUpdate = new List<Word>();

        /// <summary>
        /// Alternatives to write on Save, kept to one entry per Id by the update handler; new blank
        /// alternatives are queued here too.
        /// </summary>
        private List<Alternative> _alternativesToUpdate = new List<Alternative>();

        public WordsManagerViewController()
        {
        }

        public WordsManagerViewController(IntPtr handle)
            : base(handle)
        {
        }

        protected override void Dispose(bool disposing)
        {
            ReleaseDesignerOutlets();
            base.Dispose(disposing);
        }

        public string GetImagePath(Image image)
        {
            // Images flagged IsUpdated, as ChangePictureButton_Clicked creates them, resolve under
            // IMAGES_CUSTOM_PATH; all others resolve under IMAGES_PATH.
            if (image.IsUpdated)
            {
                return Path.Combine(App.Current.Constants.IMAGES_CUSTOM_PATH, image.FileName);
            }
            return Path.Combine(App.Current.Constants.IMAGES_PATH, image.FileName);
        }

        /// <summary>
        /// Clears the search, tables and panels and drops both pending queues without writing them,
        /// so callers that want their edits kept must call Save first.
        /// </summary>
        public void Reset()
        {
            SearchTextField.StringValue = string.Empty;
            WordsTV.Clear();
            AlternateWordTV.Clear();
            UpdateDefinition(null);
            UpdatePicture(null);
            UpdateButtons();
            UpdateAlternatives(null);

            _wordsToUpdate.Clear();
            _alternativesToUpdate.Clear();
        }

        public void Save()
        {
            // The queues are not cleared here, so a later Save writes the same entries again until
            // Reset empties them.
            foreach (Word word in _wordsToUpdate)
            {
                Dictionary.Update(word);
            }

            foreach (Alternative alternative in _alternativesToUpdate)
            {
                // An alternative whose text trims to nothing, such as a newly added one never
                // typed into, is deleted instead of updated.
                if (alternative.Text.Trim().Length == 0)
                {
                    Dictionary.Delete(alternative);
                }
                else
                {
                    Dictionary.Update(alternative);
                }
            }

            if (_definitionChanged && WordsTV.SelectedWord != null)
            {
                // The text view's current text becomes a newly created definition, which replaces
                // the selected word's definition reference before the word is updated.
                string text = DefinitionTextView.TextStorage.MutableString;

                Word word = WordsTV.SelectedWord;
                word.Definition = App.Current.DatabaseController.DefinitionsController.Create(text, 1);
                Dictionary.Update(word);

                _definitionChanged = false;
            }

            AlternateWordTV.Clear();
        }

        private void UpdateButtons()
        {
            // The add button needs non-blank text with no exact, case-sensitive match among the
            // results. For example, typing "Cat" when the list holds only "cat" enables it,
            // because the search itself ignores case.
            AddEditButton.Enabled = !string.IsNullOrWhiteSpace(SearchTextField.StringValue) && _words.Count(w => w.Text.Equals(SearchTextField.StringValue)) == 0;
            ChangePictureButton.Enabled = _words.Count > 0;
            SearchPictureButton.Enabled = _words.Count > 0;
            // Remove also requires a selected row, while the picture buttons only need results.
            RemoveButton.Enabled = _words.Count > 0 && HasSelection;
        }

        private void UpdateDefinition(Word word)
        {
            // A null word hides the definition view. The view is emptied either way, so a word
            // without a definition shows empty text.
            bool hidden = word == null;

            DefinitionTextView.Value = string.Empty;
            DefinitionTextView.Hidden = hidden;

            if (hidden == false)
            {
                Definition definition = word.GetDefinition();
                if (definition != null)
                {
                    DefinitionTextView.Value = definition.Text;
                }
            }
        }

        private void UpdatePicture(Word word)
        {
            ImageView.Word = word;
        }

        private void UpdateAlternatives(Word word)
        {
            // Alternatives belong to a word when their Word field equals the word's Id; a null
            // word clears the table's existing list in place and disables both buttons.
            List<Alternative> alternatives = word == null ? null : Dictionary.Alternatives.Where(a => a.Word == word.Id).ToList();

            if (alternatives != null)
            {
                AlternateWordTV.WordsAlternative = alternatives;
                AlternativeAddBtn.Enabled = true;
                AlternativeRemoveBtn.Enabled = AlternateWordTV.SelectedAlternative != null;
            }
            else
            {
                AlternateWordTV.WordsAlternative.Clear();
                AlternativeAddBtn.Enabled = false;
                AlternativeRemoveBtn.Enabled = false;
            }

            AlternateWordTV.ReloadData();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            SearchTextField.Changed += SearchTextField_Changed;
            WordsTV.UsesAlternatingRowBackgroundColors = true;
            WordsTV.AllowsEmptySelection = false;
            WordsTV.SelectionIsChanging += TableView_SelectionIsChanging;
            WordsTV.WordUpdated += TableView_WordUpdated;
            WordsTV.WrongFormat += TableView_WrongFormat;
            AlternateWordTV.AlternativeUpdated += AlternateWordTV_AlternativeUpdated;
            AlternateWordTV.SelectionIsChanging += AlternateWordTV_SelectionIsChanging;

            // Titles are set by position, so the storyboard's columns must stay in word,
            // balancing, correction order.
            WordsTV.TableColumns()[0].Title = NSBundle.MainBundle.GetLocalizedString("Word", "", null);
            WordsTV.TableColumns()[1].Title = NSBundle.MainBundle.GetLocalizedString("Balancing", "", null);
            WordsTV.TableColumns()[2].Title = NSBundle.MainBundle.GetLocalizedString("Correction", "", null);

            DefinitionTextView.TextDidBeginEditing += (sender, e) => _definitionChanged = true;
            // Ending definition editing runs a full Save, which also writes any queued word and
            // alternative edits.
            DefinitionTextView.TextDidEndEditing += (sender, e) => Save();

            foreach (Core.Database.Models.Language language in App.Current.LanguagesManager.Languages)
            {
                DictionariesComboBox.Add(new NSString(language.Label));
            }
            // Configuration.Language is treated as one-based here: Language 1 selects the first
            // combo item, which was added from Languages[0].
            DictionariesComboBox.SelectItem(App.Current.Configuration.Language - 1);
        }

        private void AlternateWordTV_SelectionIsChanging(object sender, EventArgs e)
        {
            AlternativeRemoveBtn.Enabled = AlternateWordTV.SelectedAlternative != null;
        }

        private void AlternateWordTV_AlternativeUpdated(object sender, Alternative e)
        {
            // Replaces any queued copy with the same Id, so only the latest edit of an alternative
            // is written.
            _alternativesToUpdate.RemoveAll(alt => alt.Id == e.Id);
            _alternativesToUpdate.Add(e);
        }

        private void SearchTextField_Changed(object sender, EventArgs e)
        {
            // Each change drops an unsaved definition edit and hides the definition before the
            // results are rebuilt.
            _definitionChanged = false;
            UpdateDefinition(null);
            string input = SearchTextField.StringValue;
            bool inputIsInvalid = string.IsNullOrWhiteSpace(input);
            if (inputIsInvalid)
            {
                WordsTV.Clear();
                UpdatePicture(null);
                UpdateDefinition(null);
                _words.Clear();
            }
            else
            {
                // Case-insensitive prefix match under the invariant culture: "ca" keeps "Cat" and
                // "cable" but not "scar".
                _words = Dictionary.Words.Where(w => w.Text.StartsWith(input, StringComparison.InvariantCultureIgnoreCase)).ToList();

                if (_words != null)
                {
                    WordsTV.Words = _words;
                    WordsTV.ReloadData();
                }
            }
            UpdateButtons();
        }

        /// <summary>
        /// Each selection change refreshes all three panels from WordsTV.SelectedWord.
        /// </summary>
        private void TableView_SelectionIsChanging(object sender, EventArgs e)
        {
            Word word = WordsTV.SelectedWord;
            UpdateDefinition(word);
            UpdatePicture(word);
            UpdateAlternatives(word);
        }

        private void TableView_WordUpdated(object sender, Word word)
        {
            // Edits reach the database only when Save runs.
            _wordsToUpdate.Add(word);
        }

        private void TableView_WrongFormat(object sender, EventArgs e)
        {
            NSAlert alert = new NSAlert()
            {
                AlertStyle = NSAlertStyle.Critical,
                InformativeText = NSBundle.MainBundle.GetLocalizedString("Please enter a correct value.", "", null),
                MessageText = NSBundle.MainBundle.GetLocalizedString("Wrong format value", "", null)
            };
            // Shown as a sheet on Window, so this handler does not wait for the alert to be
            // dismissed.
            alert.BeginSheet(Window);
        }

        /// <summary>
        /// Subscribed to the image search controller's PictureUpdated in
        /// SearchPictureButton_Clicked; it redraws the picture for the word that event reports.
        /// </summary>
        private void Vc_PictureUpdated(object sender, Word e)
        {
            UpdatePicture(e);
        }

        /// <summary>
        /// Outlets are connected from the storyboard by property name and stay null until the view
        /// loads. ReleaseDesignerOutlets disposes them and sets them back to null.
        /// </summary>
        [Outlet]
        private NSButton AddEditButton { get; set; }

        [Outlet]
        private WordsAlternativeTableView AlternateWordTV { get; set; }

        [Outlet]
        private NSButton AlternativeAddBtn { get; set; }

        [Outlet]
        private NSButton AlternativeRemoveBtn { get; set; }

        [Outlet]
        private NSButton ChangePictureButton { get; set; }

        [Outlet]
        private NSTextView DefinitionTextView { get; set; }

        [Outlet]
        private NSComboBox DictionariesComboBox { get; set; }

        [Outlet]
        private WordImageView ImageView { get; set; }

        [Outlet]
        private NSButton RemoveButton { get; set; }

        [Outlet]
        private NSButton SearchPictureButton { get; set; }

        [Outlet]
        private NSTextField SearchTextField { get; set; }

        [Outlet]
        private WordsTableView WordsTV { get; set; }

        [Action("AddEditButton_Clicked:")]
        private void AddEditButton_Clicked(NSObject sender)
        {
            string word = SearchTextField.StringValue;
            // Re-checks for an exact match, so a click when the list already holds the word only
            // refreshes the buttons.
            if (!_words.Any(w => w.Text == word))
            {
                // The fuzzy key is computed with the dictionary's Id read as a LanguagesEnum
                // value, so dictionary Ids must line up with that enum.
                string fuzzy = Fuzzy.GetKey(word, (LanguagesEnum)Dictionary.Id);
                // The record is created in the dictionary immediately and appended to the table,
                // and then the table's last row is selected.
                Word newWord = Dictionary.Create(new Word(Dictionary.Id, word, fuzzy));
                WordsTV.Add(newWord);
                WordsTV.SelectRow(WordsTV.RowCount - 1, false);
            }
            UpdateButtons();
        }

        [Action("AlternativeAdd_Clicked:")]
        private void AlternativeAdd_Clicked(NSObject sender)
        {
            // The empty alternative exists in the dictionary as soon as it is added. It is also
            // queued, so Save deletes it if its text is still blank.
            Alternative alternative = Dictionary.Create(new Alternative(WordsTV.SelectedWord, ""));
            _alternativesToUpdate.Add(alternative);
            AlternateWordTV.WordsAlternative.Add(alternative);
            AlternateWordTV.ReloadData();
            AlternateWordTV.EditLastCell();
        }

        [Action("AlternativeRemove_Clicked:")]
        private void AlternativeRemove_Clicked(NSObject sender)
        {
            Alternative alternative = AlternateWordTV.SelectedAlternative;
            if (alternative != null)
            {
                AlternateWordTV.WordsAlternative.Remove(alternative);
                AlternativeRemoveBtn.Enabled = false;
                // The removal is written at once instead of going through the Save queues.
                Dictionary.Delete(alternative);
                AlternateWordTV.ReloadData();
            }
        }

        [Action("ChangePictureButton_Clicked:")]
        private void ChangePictureButton_Clicked(NSObject sender)
        {
            NSOpenPanel panel = NSOpenPanel.OpenPanel;
            panel.CanChooseFiles = true;
            panel.CanChooseDirectories = false;
            panel.AllowedFileTypes = new string[] { "jpg", "png" };
            panel.AllowsMultipleSelection = false;

            if (panel.RunModal() == (long)NSModalResponse.OK)
            {
                NSUrl url = panel.Urls[0];
                if (url != null)
                {
                    string path = url.Path;
                    Word word = WordsTV.SelectedWord;

                    Image image = new Image();
                    // IsUpdated makes GetImagePath resolve this image under the custom images
                    // folder.
                    image.IsUpdated = true;
                    // The file name is a 14-digit local timestamp in year-to-second order,
                    // followed by .jpg.
                    image.FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
                    // Create returns the new record's Id, which the word then references.
                    image.Id = App.DatabaseController.ImagesController.Create(image);

                    Console.WriteLine("Uploading {0} to {1}", path, App.Constants.IMAGES_CUSTOM_PATH);
                    ImageUtil.Upload(App.Constants.IMAGES_CUSTOM_PATH, path, image);

                    // This word update is written at once, not queued.
                    word.Image = image.Id;
                    Dictionary.Update(word);
                    UpdatePicture(word);
                }
            }
        }

        [Action("RemoveButton_Clicked:")]
        private void RemoveButton_Clicked(NSObject sender)
        {
            NSAlert alert = new NSAlert()
            {
                AlertStyle = NSAlertStyle.Warning,
                InformativeText = NSBundle.MainBundle.GetLocalizedString("WarningRemoveThisWord", "", null),
                MessageText = NSBundle.MainBundle.GetLocalizedString("RemoveThisWord", "", null)
            };
            alert.AddButton(NSBundle.MainBundle.GetLocalizedString("OK", "", null));
            alert.AddButton(NSBundle.MainBundle.GetLocalizedString("Cancel", "", null));

            // Only the first button, OK, confirms the removal.
            if (alert.RunModal() == (long)NSAlertButtonReturn.First)
            {
                UpdatePicture(null);
                UpdateDefinition(null);

                // The image file is deleted from disk only if it exists at the path GetImagePath
                // resolves.
                Image image = WordsTV.SelectedWord.GetImage();
                if (image != null)
                {
                    string path = GetImagePath(image);
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }

                // SelectedWord is read again for each step, so the table removal comes last, while
                // the word is still the selected one.
                Dictionary.Delete(WordsTV.SelectedWord);
                WordsTV.Remove(WordsTV.SelectedWord);
                UpdateButtons();
            }
        }

        [Action("SearchPictureButton_Clicked:")]
        private void SearchPictureButton_Clicked(NSObject sender)
        {
            Word word = WordsTV.SelectedWord;
            List<string> urls = GoogleImageSearchUtil.Search(word.Text);
            // With no search results, no window is shown.
            if (urls.Count > 0)
            {
                NSStoryboard storyboard = NSStoryboard.FromName("Main", null);
                GoogleImageSearchWindow searchWindow = storyboard.InstantiateControllerWithIdentifier("GoogleImageSearch") as GoogleImageSearchWindow;
                GoogleImageSearchViewController vc = searchWindow.ContentViewController as GoogleImageSearchViewController;
                vc.PictureUpdated += Vc_PictureUpdated;
                vc.Model = new GoogleImageSearchModel() { SelectedWord = word, PicturesUrls = urls };
                // Runs the image search window modally; this call returns only when that modal
                // session stops.
                NSApplication.SharedApplication.RunModalForWindow(searchWindow.Window);
            }
        }

        /// <summary>
        /// Called from Dispose: disposes each outlet that is still set and sets it to null, so a
        /// second call finds them null and does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (AddEditButton != null)
            {
                AddEditButton.Dispose();
                AddEditButton = null;
            }

            if (AlternateWordTV != null)
            {
                AlternateWordTV.Dispose();
                AlternateWordTV = null;
            }

            if (AlternativeAddBtn != null)
            {
                AlternativeAddBtn.Dispose();
                AlternativeAddBtn = null;
            }

            if (AlternativeRemoveBtn != null)
            {
                AlternativeRemoveBtn.Dispose();
                AlternativeRemoveBtn = null;
            }

            if (ChangePictureButton != null)
            {
                ChangePictureButton.Dispose();
                ChangePictureButton = null;
            }

            if (DefinitionTextView != null)
            {
                DefinitionTextView.Dispose();
                DefinitionTextView = null;
            }

            if (DictionariesComboBox != null)
            {
                DictionariesComboBox.Dispose();
                DictionariesComboBox = null;
            }

            if (ImageView != null)
            {
                ImageView.Dispose();
                ImageView = null;
            }

            if (RemoveButton != null)
            {
                RemoveButton.Dispose();
                RemoveButton = null;
            }

            if (SearchTextField != null)
            {
                SearchTextField.Dispose();
                SearchTextField = null;
            }

            if (WordsTV != null)
            {
                WordsTV.Dispose();
                WordsTV = null;
            }

            if (SearchPictureButton != null)
            {
                SearchPictureButton.Dispose();
                SearchPictureButton = null;
            }
        }
    }
}
