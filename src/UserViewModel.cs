/*
 * Holds validation flags for a user form. Separate text and password flags are combined into
 * IsValid, and ShowButtonSave is an independent flag for the save button. Setters raise
 * PropertyChanged only when a value actually changes.
 */
using System.ComponentModel;

namespace BRARERIX
{
    internal class UserViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isValid;
        /// <summary>
        /// Starts false, and nothing in this class changes it, so the save button stays hidden
        /// until a caller sets this flag.
        /// </summary>
        private bool showButtonSave = false;

        public UserViewModel() { }

        public bool ShowButtonSave
        {
            get => showButtonSave;
            set
            {
                if (showButtonSave != value)
                {
                    showButtonSave = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowButtonSave)));
                }
            }
        }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                if (_isValid != value)
                {
                    _isValid = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsValid)));
                }
            }
        }

        private bool _isTextValid;
        private bool _isPasswordValid;

        public bool IsTextValid
        {
            set
            {
                if (_isTextValid != value)
                {
                    _isTextValid = value;
                    // IsValid is recomputed from both flags whenever either one changes. For
                    // example, text true and password false gives false, and setting password to
                    // true then makes it true.
                    IsValid = IsTextValid && IsPasswordValid;
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(IsTextValid)));
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(IsValid)));
                }
            }
            get => _isTextValid;
        }

        public bool IsPasswordValid
        {
            set
            {
                if (_isPasswordValid != value)
                {
                    _isPasswordValid = value;
                    // Follows the same rule as the text flag, so the two flags can be updated in
                    // either order and still yield the same IsValid.
                    IsValid = IsTextValid && IsPasswordValid;
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(IsPasswordValid)));
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(nameof(IsValid)));
                }
            }
            get => _isPasswordValid;
        }

    }
}
