/*
 * Holds the state of a search bar and hands the confirmed word to the update callback given at
 * construction. SearchWord is what the user types; ConfirmedSearchWord is the word last passed to
 * the callback. While the callback runs, IsUpdatingSearch is true, which disables SearchCommand
 * and CancelCommand through CanSearch and CanCancel. Setters that affect command state call
 * ChangeCanExecute. IsSearching marks an active filter and SearchVisible toggles the input
 * component.
 */
using System;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.Search
{
    public class SearchViewModel : ObservableObject
    {
        private string _searchWord;
        public string SearchWord
        {
            get
            {
                return _searchWord;
            }
            set
            {
                _searchWord = value;
                OnPropertyChanged("SearchWord");
                // Every edit re-evaluates both commands' CanExecute.
                UpdateCanExecute();
            }
        }

        private string _confirmedSearchWord;
        public string ConfirmedSearchWord
        {
            get
            {
                return _confirmedSearchWord;
            }
            set
            {
                _confirmedSearchWord = value;
                OnPropertyChanged("ConfirmedSearchWord");
            }
        }

        /// <summary>
        /// Both depend only on IsUpdatingSearch, so neither command can start while the callback is
        /// being awaited.
        /// </summary>
        public bool CanCancel => !IsUpdatingSearch;
        public bool CanSearch => !IsUpdatingSearch;

        private bool _isUpdatingSearch = false;
        public bool IsUpdatingSearch
        {
            get
            {
                return _isUpdatingSearch;
            }
            set
            {
                _isUpdatingSearch = value;
                OnPropertyChanged("IsUpdatingSearch");
                UpdateCanExecute();
            }
        }

        private bool _isSearching = false;
        public bool IsSearching
        {
            get => _isSearching;
            set
            {
                _isSearching = value;
                OnPropertyChanged("IsSearching");
                // Only CancelCommand is refreshed here; SearchCommand is not.
                CancelCommand?.ChangeCanExecute();
            }
        }

        private bool _searchVisible;
        public bool SearchVisible
        {
            get => _searchVisible;
            set
            {
                _searchVisible = value;
                OnPropertyChanged("SearchVisible");
            }
        }

        public MutexAsyncCommand SearchCommand { get; set; }

        public MutexAsyncCommand CancelCommand { get; set; }

        public MutexAsyncCommand ShowSearchCommand { get; set; }

        private Func<string, Task> _updateAction;

        /// <summary>
        /// The words are set before the commands exist, so the null-conditional calls in
        /// UpdateCanExecute skip them here. The callback receives the word to filter by, or an
        /// empty string to clear the filter.
        /// </summary>
        public SearchViewModel(Func<string, Task> updateAction)
        {
            _updateAction = updateAction;
            SearchWord = string.Empty;
            ConfirmedSearchWord = string.Empty;

            SearchCommand = new MutexAsyncCommand(Search, o => CanSearch);
            CancelCommand = new MutexAsyncCommand(Cancel, o => CanCancel);
            ShowSearchCommand = new MutexAsyncCommand(ShowSearchComponent);
        }

        private async Task Search(object o)
        {
            // A blank or whitespace-only word is handled as a cancel, so the callback gets an
            // empty string rather than spaces.
            if (!string.IsNullOrEmpty(SearchWord) && !string.IsNullOrWhiteSpace(SearchWord))
            {
                IsSearching = true;

                IsUpdatingSearch = true;
                SearchVisible = false;
                // Copied before the await, so edits to SearchWord during the update do not change
                // the word being applied.
                ConfirmedSearchWord = SearchWord;
                await _updateAction(ConfirmedSearchWord);
                IsUpdatingSearch = false;
            }
            else
            {
                await Cancel(o);
            }
        }

        private async Task Cancel(object o)
        {

            IsSearching = false;
            SearchVisible = false;
            IsUpdatingSearch = true;
            // Clears both words in one statement before the callback is told to reset.
            ConfirmedSearchWord = SearchWord = string.Empty;
            await _updateAction(ConfirmedSearchWord);
            IsUpdatingSearch = false;
        }

        private void UpdateCanExecute()
        {
            SearchCommand?.ChangeCanExecute();
            CancelCommand?.ChangeCanExecute();
        }

        public Task ShowSearchComponent()
        {

            SearchVisible = true;
            // Returns an already completed task so it fits MutexAsyncCommand.
            return Task.FromResult(true);
        }


        /// <summary>
        /// Restores a previous search without calling the callback: it marks the search as active
        /// and fills both words, and SearchWord's setter refreshes the commands.
        /// </summary>
        public void InitSearchWord(string word)
        {
            IsSearching = true;
            ConfirmedSearchWord = word;
            SearchWord = word;
        }
    }
}
