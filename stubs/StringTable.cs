// Stand-in for the protection tool's string table: the strings it hid are not in this source,
// so every look-up refuses. Nothing here decodes them.
internal static class StringTable
{
    internal static string Get(int index)
    {
        throw new System.InvalidOperationException($"String {index} is hidden by the protection tool and not in this source.");
    }
}
