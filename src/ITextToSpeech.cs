namespace BRARERIX
{
    /// <summary>
    /// Starten des plattform-spezifischen Sprachausgabe-Dienstes
    /// </summary>
    public interface ITextToSpeech
    {
        /// <summary>
        /// Startet den Sprechvorgang
        /// </summary>
        /// <param name="text">Text als Push-Info</param>
        void Speak(string text);
    }
}
