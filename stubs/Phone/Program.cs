// The phone stand-in's start: sets up the platform stand-in, points the app at the tour webservice
// (TOUR_API, else the stand-in's default address), chooses the screen (SCREEN_HEIGHT, SCREEN_ORIENTATION),
// starts the app and shows its current page as text. A number taps, a number and text types or
// picks; "zurück" goes back, "ende" quits, an empty line shows the page again.
using Phone;
using Xamarin.Essentials;

BRARERIX.Constants.BaseAddressAPI = Environment.GetEnvironmentVariable("TOUR_API") ?? "http://127.0.0.1:8000/api/";
DeviceDisplay.MainDisplayInfo = new DisplayInfo(
    double.Parse(Environment.GetEnvironmentVariable("SCREEN_HEIGHT") ?? "1000"),
    Environment.GetEnvironmentVariable("SCREEN_ORIENTATION") == "Landscape" ? DisplayOrientation.Landscape : DisplayOrientation.Portrait);
BRARERIX.App.Speech = new ConsoleSpeech();
Handset.Init();
Dialog printed = null;
Handset.DialogShown += dialog => Console.WriteLine(Show(printed = dialog));
Handset.Launch();

while (true)
{
    Thread.Sleep(300);
    Console.WriteLine();
    if (Handset.Dialogs.TryPeek(out var open))
    {
        if (open != printed)
            Console.WriteLine(Show(printed = open));
    }
    else
        Console.WriteLine(Handset.Ui.Invoke(() => Screen.Text(Screen.Read(Handset.CurrentPage))));
    Console.Write("> ");
    var line = Console.ReadLine();
    if (line == null || line.Trim() == "ende")
        break;
    line = line.Trim();
    var split = line.IndexOf(' ');
    string word = split < 0 ? line : line[..split], text = split < 0 ? "" : line[(split + 1)..];
    if (line == "")
        printed = null;
    else if (word == "zurück")
        Handset.Back();
    else if (!int.TryParse(word, out var number))
        Console.WriteLine("Eine Nummer, \"zurück\" oder \"ende\".");
    else if (Handset.Dialogs.TryPeek(out var dialog))
    {
        if (number >= 1 && number <= dialog.Choices.Length && Handset.Dialogs.TryDequeue(out _))
            Handset.Ui.Invoke(() => dialog.Choose(dialog.Choices[number - 1]));
    }
    else
        Handset.Ui.Invoke(() =>
        {
            var usable = Screen.Usable(Screen.Read(Handset.CurrentPage));
            if (number >= 1 && number <= usable.Count)
                usable[number - 1].Use(text);
        });
}

static string Show(Dialog dialog) =>
    $"** {dialog.Title} **\n{dialog.Message}\n" + string.Join("\n", dialog.Choices.Select((c, i) => $"{i + 1,3}) {c}"));

/// <summary>The phone's speech engine, stood in: the spoken text goes to the console.</summary>
class ConsoleSpeech : BRARERIX.ITextToSpeech
{
    public void Speak(string text) => Console.WriteLine("[Sprachausgabe] " + text);
}
