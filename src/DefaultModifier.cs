/*
 * Creates two shared material modifiers, a green flash for selection and a yellow flash for group
 * selection. It keeps them in static fields that stay null until InitModifiers runs.
 */
using UnityEngine;
namespace Dranonor
{
    public class DefaultModifier
    {
        public static MaterialModifier SelectModifier;
        public static MaterialModifier SelectGroupModifier;
        /// <summary>
        /// Each call asks ModifierManager for new modifiers and replaces the stored ones.
        /// </summary>
        public static void InitModifiers()
        {
            MaterialModifier modifier = null;
            modifier = ModifierManager.Instance.CreateModifier<MaterialModifier>("SelectModifier");
            modifier.ColorFlash(Color.green, 0.6f, 0.2f);
            SelectModifier = modifier;
            modifier = ModifierManager.Instance.CreateModifier<MaterialModifier>("SelectGroupModifier");
            modifier.ColorFlash(Color.yellow, 0.8f, 0.2f);
            SelectGroupModifier = modifier;
        }
    }
}
