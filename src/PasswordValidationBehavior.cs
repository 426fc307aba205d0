/*
 * Checks an Entry's text on every change: IsValid becomes true only for non-empty text of ASCII
 * letters and digits, and the text turns black when valid and red otherwise. OnAttachedTo hooks
 * the handler and OnDetachingFrom removes it.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace BRARERIX
{
    /// <summary>
    /// Anwenderpasswort
    /// </summary>
    public class PasswordValidationBehavior : Behavior<Entry>
    {
        /// <summary>
        /// The key stays private, so only this class can write IsValid and outside code gets just
        /// IsValidProperty.
        /// </summary>
        static readonly BindablePropertyKey IsValidPropertyKey = 
            BindableProperty.CreateReadOnly("IsValid", typeof(bool), typeof(PasswordValidationBehavior), default(bool));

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
            // The pattern matches any character outside A–Z, a–z and 0–9, so "abc123" passes and
            // "abc 12" fails on its space.
            Regex rg = new Regex("[^a-zA-Z0-9]");
            return !rg.IsMatch(strToCheck);
        }
    }
}
