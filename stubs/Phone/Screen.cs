// Part of the phone stand-in: the current page as plain text, and what one can use on it.
using Xamarin.Forms;

namespace Phone
{
    /// <summary>One thing on the screen: a text line, and what tapping or typing does, if anything.</summary>
    public class Thing
    {
        public string Text;
        public Action<string> Use;
    }

    public static class Screen
    {
        /// <summary>The page's title and bar colour, its menu items with text, then its visible views in order.</summary>
        public static List<Thing> Read(Page page)
        {
            var bar = (Application.Current.MainPage as NavigationPage)?.BarBackgroundColor ?? Color.Default;
            var things = new List<Thing> { new() { Text = $"== {page.Title} ==  (Leiste {bar.ToHex()})" } };
            foreach (var item in page.ToolbarItems.Where(i => !string.IsNullOrEmpty(i.Text)))
                things.Add(new() { Text = "[Menü] " + item.Text, Use = _ => ((IMenuItemController)item).Activate() });
            Walk(page, things);
            return things;
        }

        static void Walk(Element element, List<Thing> things)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    things.Add(new() { Text = label.Text ?? label.FormattedText?.ToString() ?? "" });
                    return;
                case Entry entry:
                    things.Add(new() { Text = $"[Eingabe] {Shown(entry.Text, entry.IsPassword)}{Red(entry.TextColor)}", Use = entry.InputTransparent ? null : text => entry.Text = text });
                    return;
                case Editor editor:
                    things.Add(new() { Text = $"[Eingabe] {editor.Text}", Use = text => editor.Text = text });
                    return;
                case Button button:
                    things.Add(new() { Text = $"[Knopf] {button.Text}{(button.IsEnabled ? "" : " (aus)")}", Use = _ => { if (button.IsEnabled) button.SendClicked(); } });
                    return;
                case Switch toggle:
                    things.Add(new() { Text = "[Schalter] " + (toggle.IsToggled ? "an" : "aus"), Use = _ => toggle.IsToggled = !toggle.IsToggled });
                    return;
                case Picker picker:
                    var items = string.Join(" | ", picker.Items.Select((item, i) => $"{i + 1}:{item}"));
                    things.Add(new() { Text = $"[Auswahl] {picker.Title}: {picker.SelectedItem ?? "-"}  ({items})", Use = pick => picker.SelectedIndex = int.Parse(pick) - 1 });
                    return;
                case Image image:
                    things.Add(new() { Text = "[Bild] " + (image.Source as FileImageSource)?.File });
                    return;
                case ListView list:
                    foreach (var row in list.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                        things.Add(new() { Text = "[Zeile] " + Row(list, row), Use = _ => { list.SelectedItem = null; list.SelectedItem = row; } });
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, things);
        }

        /// <summary>A row as the list's item template shows it.</summary>
        static string Row(ListView list, object row)
        {
            if (list.ItemTemplate?.CreateContent() is not ViewCell cell)
                return row.ToString();
            cell.BindingContext = row;
            var texts = new List<Thing>();
            Walk(cell.View, texts);
            return string.Join(" ", texts.Select(t => t.Text));
        }

        static string Shown(string text, bool password) => password ? new string('*', text?.Length ?? 0) : text;

        static string Red(Color color) => color == Color.Red ? "  (rot)" : "";

        /// <summary>The screen as text: each thing one can use gets a number.</summary>
        public static string Text(List<Thing> things)
        {
            int number = 0;
            return string.Join("\n", things.Select(t => (t.Use == null ? "     " : $"{++number,3}) ") + t.Text));
        }

        /// <summary>Things one can use, in the order of their numbers.</summary>
        public static List<Thing> Usable(List<Thing> things) => things.Where(t => t.Use != null).ToList();
    }
}
