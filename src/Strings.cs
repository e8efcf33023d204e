/// <summary>
/// UI texts set from code.
/// </summary>
public static class Strings
{
    public static string reviveTitle = "复活?";
}
