/*
 * MaterialModifier whose copies use the legacy transparent diffuse shader, so changing
 * transparency only sets each copy's color alpha and leaves the blend settings alone.
 */
using UnityEngine; 

namespace Dranonor
{
	public class MaterialModifierForTransparent : MaterialModifier {

		public MaterialModifierForTransparent()
		{
			base.effectShaderName = "Legacy Shaders/Transparent/Diffuse";
		}

		public override void SetTransparency(float trans)
		{
			_transparency = trans;
			
			for(int i = 0; i < copyMatList.Count; ++i)
			{
				Material copyMat = copyMatList[i];
				Color color = copyMat.color;
				color.a = _transparency;
				copyMat.color = color;
			}
		}
	}
}
