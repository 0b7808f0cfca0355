// Stand-in for the native rate-us popup (device dialog, not rebuilt): prints the title and message
// and takes the answer, rate, remind or decline, from the next line of standard input.
using System;

public enum MNDialogResult { RATED, REMIND, DECLINED }

public class MobileNativeRateUs
{
    readonly string title, message;
    public event Action<MNDialogResult> OnComplete;

    public MobileNativeRateUs(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void SetAndroidAppUrl(string url) { }

    public void Start()
    {
        Console.WriteLine(title + " " + message + " (rate, remind or decline)");
        string answer = Console.ReadLine();
        OnComplete?.Invoke(answer == "rate" ? MNDialogResult.RATED : answer == "remind" ? MNDialogResult.REMIND : MNDialogResult.DECLINED);
    }
}
