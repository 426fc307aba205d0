/*
 * Checks an Entry's text on every change: IsValid becomes true only for non-empty text of letters,
 * digits, German umlauts, ß and spaces, and the text turns black when valid and red otherwise.
 * Unlike the password check, it accepts spaces and umlauts.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace BRARERIX
{
    /// <summary>
    /// Benutzername
    /// </summary>
    public class TextValidationBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Only this class can write IsValid, through this private key.
        /// </summary>
        static readonly BindablePropertyKey IsValidPropertyKey = 
            BindableProperty.CreateReadOnly("IsValid", typeof(bool), typeof(TextValidationBehavior), default(bool));

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        void bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsValid = (e.NewTextValue != "") && IsAlphaNumeric(e.NewTextValue);
            ((Entry)sender).TextColor = IsValid ? Color.Black : Color.Red;
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += bindable_TextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }

        public bool IsAlphaNumeric(string strToCheck)
        {
            // A single character outside the allowed set makes the text invalid, so "Straße 5"
            // passes and "O'Neil" fails on its apostrophe.
            Regex rg = new Regex("[^a-zA-Z0-9äüöÄÜÖß ]");
            return !rg.IsMatch(strToCheck);
        }
    }
}
