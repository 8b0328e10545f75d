/// <summary>
/// The program's hidden-string helper. SERT gives its text back as it is given: it decodes nothing,
/// so the hidden strings stay hidden.
/// </summary>
public static class Module1
{
    public static string SERT(string text, int key) => text;
}
