namespace Obneren.ScrewPuzzle
{
    public static class RuntimeEditorUtils
    {
    }
}
