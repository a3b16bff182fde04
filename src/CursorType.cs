namespace Dranonor
{
    // The cursor icons that PuttingCursor shows at a world point while a state edits.
    public enum CursorType
    {
        /// <summary>
        /// Declaration order fixes the values: PEN is 0 and ERASERCORNER is 9.
        /// </summary>
        PEN,
        HAND,
        MAGNET,
        INSERT,
        FILL,
        UNFILL,
        FILLWALL,
        UNERASER,
        ERASERWALL,
        ERASERCORNER,
    }
}
