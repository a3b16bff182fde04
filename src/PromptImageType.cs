namespace Dranonor
{
    // PromptPanel shows image (int)type - 1; Hide shows none.
    public enum PromptImageType
    {
        Hide = 0,
        /// <summary>
        /// Maps to tipsStyle index 0. A new value needs a matching entry in tipsStyle.
        /// </summary>
        Mouse = 1,
    }
}
