/*
 * Modifier that gives Placement objects their own copies of their materials, built on the shader
 * named by effectShaderName, so transparency and color can be changed without touching the
 * originals. Copies are shared per material key (the bundle's MD5 for the material, or else the
 * placement's custom texture ID) and reference-counted, and resetModify puts the bundle materials
 * back as the counts drop. Update drives everything over time: it applies to an object whose
 * renderers were not ready, runs linear transparency and color fades, and turns a flash into
 * back-to-back fades by starting the reverse fade whenever one ends. Fade callbacks, such as the
 * one FadeOut passes, can hide the objects and destroy the modifier through ModifierManager.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Dranonor
{
	// 改变材质颜色的修饰器
	public class MaterialModifier : Modifier
	{
		public float _transparency;									// 透明度 0（透明）－1.0（不透明）

		// 以下是为了淡入淡出而新增的
		private bool _fade_actived;
		private float _fade_start;
		private float _fade_end;									// from fade_start to fade_end
		private float _fade_time;
		private float _fade_curTime;

		/// <summary>
		/// Maps a material key to its copy and the number of material slots that use it;
		/// copyMatList holds the same copies so SetTransparency and SetColor can walk them.
		/// </summary>
		private Dictionary<string, KeyValuePair<Material, int>> copyMatDict = new Dictionary<string, KeyValuePair<Material, int>>();
		public List<Material> copyMatList = new List<Material>();
		
		public delegate void FadeEndDelegate(MaterialModifier mod);	// 淡化时间到达时触发的回调
		private FadeEndDelegate FadeEndCB;

		private bool _flash_actived;
		private float _flash_start;
		private float _flash_end;
		private float _flash_time;

		// 颜色
		private Color _color = Color.white;							// 颜色
		/// <summary>
		/// Weight of _color: with Custom/FocusDiffuse it becomes the color's alpha, with Standard
		/// it scales the emission RGB.
		/// </summary>
		private float _colorRatio_ = 1;								// 颜色的比重
		public Color focusColor = Color.yellow;                     //亮度颜色

        /// <summary>
        /// Sign flipped by Update each time a flash fade ends, choosing the direction of the next
        /// fade.
        /// </summary>
        private float _flash_dir = 1f;

		// 以下是为了颜色渐变（淡出）而新增的
		private bool _colorFade_actived;
		private float _colorFade_start;
		private float _colorFade_end;
		private float _colorFade_time;
		private float _colorFade_curTime;
		private Color _colorFade_color = Color.red;					// 颜色渐变或闪烁的颜色
		
		public delegate void ColorFadeEndDelegate(MaterialModifier mod);	// 淡化时间到达时触发的回调
		private ColorFadeEndDelegate ColorFadeEndCB;

		// 以下是为了颜色闪烁而新增的
		private bool _colorFlash_actived;
		private float _colorFlash_start;
		private float _colorFlash_end;
		private float _colorFlash_time;
		private Color _colorFlash_color = Color.red;
		private float _colorFlash_dir = 1f;

		// 需要延迟初始化对象
		private BaseObject _waitInitObject;

		// 可以改变的 Shader 设置名字 
		public string effectShaderName = "Standard";

		// 修饰器应用到物体上
		protected override void applyModify(BaseObject bo) {	
			if (bo == null) {
				return;
			}
			// Only objects tagged "Placement" are modified, and the tag is what justifies the
			// later cast to Placement.
			if (!bo.CompareTag("Placement")) {
				return;
			}
			//材质运行时问题，需延时加载
			if(bo.cachedRenderers == null)
			{
				// The renderer cache is not built yet, so Update retries once cachedRenderers is
				// set.
				_waitInitObject = bo;
				return;
			}

			Placement placement = bo as Placement;

			BundleObj bundleObj = placement.GetBundleObj();

			for(int nRendererIdx = 0; nRendererIdx < placement.cachedRenderers.Length; nRendererIdx++)
			{
				Renderer rendererObj = placement.cachedRenderers[nRendererIdx];
				Material[] tmpMaterials = rendererObj.sharedMaterials;
				for(int i=0; i<tmpMaterials.Length; i++)
				{
					Material tmpMat = tmpMaterials[i];

					// Slots whose material has no bundle MD5 fall back to the placement's custom
					// texture ID, so all slots with the same key share one copy.
					string strmd5 = bundleObj.GetMaterialMD5(tmpMat.name);
					if(string.IsNullOrEmpty(strmd5))
					{
						strmd5 = placement.GetCustomTextureID();
					}

					// The first slot with a given key builds the copy, taking the texture, the
					// _Color value (white if the shader lacks it), tiling, offset and name, and
					// starts its count at 1.
					if(!copyMatDict.ContainsKey(strmd5))
					{
						// 创建一个自己的独立材质
						Material copyMat = new Material(Shader.Find(effectShaderName));

						// 复制材质主贴图
						if(tmpMat.mainTexture)
						{
							copyMat.mainTexture = tmpMat.mainTexture;
						}

						Color diffuseColor = Color.white;
						if(tmpMat.HasProperty("_Color"))
						{
							diffuseColor = tmpMat.color;
						}
						copyMat.color = diffuseColor;
						copyMat.mainTextureScale = tmpMat.mainTextureScale;
						copyMat.mainTextureOffset = tmpMat.mainTextureOffset;
						copyMat.name = tmpMat.name;

						KeyValuePair<Material , int> keyVal = new KeyValuePair<Material, int>(copyMat, 1);
						copyMatDict[strmd5] = keyVal;
						copyMatList.Add(copyMat); 
						
						tmpMaterials[i] = copyMat;
					}
					else
					{
						// Later slots reuse the copy and raise the count; two renderers that use
						// the same material end with one copy and a count of 2.
						KeyValuePair<Material, int> keyVal = copyMatDict[strmd5];	
						KeyValuePair<Material , int> newVal = new KeyValuePair<Material , int>(keyVal.Key , keyVal.Value + 1);
						tmpMaterials[i] = newVal.Key;

						copyMatDict[strmd5] = newVal;
					}
				}
				// sharedMaterials returns a new array, so the edited array must be assigned back
				// for the swap to take effect.
				rendererObj.sharedMaterials = tmpMaterials;
			}
		}

		/// <summary>
		/// Reapplies the stored transparency and color to the current copies; a transparency of
		/// exactly 0 and a white color count as unset and are skipped.
		/// </summary>
		public void UpdateModify()
		{			
			if (this._transparency != 0)
			{
				this.SetTransparency(this._transparency);
			}
			if(_color != Color.white)
			{
				SetColor(_color, _colorRatio_);
			}
		}
		
		
		// 取消修饰器
		protected override void resetModify(BaseObject bo) {			
			if (bo == null) {
				return;
			}
			if (!bo.CompareTag("Placement")) {
				return;
			}
			// An object that was still waiting for its renderers has no copies yet, so it only
			// needs to stop waiting.
			if(bo.cachedRenderers == null)
			{
				if(_waitInitObject == bo)
				{
					_waitInitObject = null;
				}
				return;
			}

			Placement placement = bo as Placement;
			
			BundleObj bundleObj = placement.GetBundleObj();

			for(int nRendererIdx = 0; nRendererIdx < placement.cachedRenderers.Length; nRendererIdx++)
			{
				Renderer rendererObj = placement.cachedRenderers[nRendererIdx];
				Material[] tmpMaterials = rendererObj.sharedMaterials;
				for(int i=0; i<tmpMaterials.Length; i++)
				{
					Material tmpMat = tmpMaterials[i];
					
					// Uses the same key derivation as applyModify so the counts match.
					string strmd5 = bundleObj.GetMaterialMD5(tmpMat.name);
					if(string.IsNullOrEmpty(strmd5))
					{
						strmd5 = placement.GetCustomTextureID();
					}
				
					if(!copyMatDict.ContainsKey(strmd5))
					{
						// The slot has no copy under this key, so there is nothing to release.
						continue;
					}

					KeyValuePair<Material, int> keyVal = copyMatDict[strmd5];
					KeyValuePair<Material , int> newVal = new KeyValuePair<Material, int>(keyVal.Key , keyVal.Value - 1);
					// At a count of 0 the copy leaves both collections, so later transparency and
					// color changes no longer reach it; a count of 2 drops to 1 and the copy
					// stays.
					if(newVal.Value == 0)
					{
						copyMatDict.Remove(strmd5);
						copyMatList.Remove(keyVal.Key);
					}
					else
					{
						copyMatDict[strmd5] = newVal;
					}

					// Restores the slot from BundleLibrary's mapped material first, then from the
					// bundle object's material, and otherwise clears the placement's custom
					// texture.
					Material matCache = BundleLibrary.Instance.GetMapMaterial(strmd5);
					if(matCache)
					{
						tmpMaterials[i] = matCache;
					}
					else
					{
						BundleObj existBundleObj = BundleLibrary.Instance.FindBundleObj(strmd5);
						if(existBundleObj != null)
						{
							tmpMaterials[i] = existBundleObj.material;
						}
						else
						{
							placement.SetCustomTexture(string.Empty , null);
						}
					}
				}
				rendererObj.sharedMaterials = tmpMaterials;
			}
		}
		
		//======================================
		
		// 获得透明度
		public float GetTransparency() {
			return _transparency;
		}
		
		/// <summary>
		/// Switches each copy to the Standard shader's fade blending (alpha blend, no depth writes,
		/// transparent render queue 3000) and sets its alpha; the stored value lets UpdateModify
		/// reapply it.
		/// </summary>
		public virtual void SetTransparency(float trans) {
			_transparency = trans;

			for(int i = 0; i < copyMatList.Count; ++i)
			{
				Material copyMat = copyMatList[i];
				Color color = copyMat.color;
				color.a = _transparency;

				//http://forum.unity3d.com/threads/settings-for-delegate-to-fade-a-material-in-and-out.65184/
				copyMat.SetFloat("_Mode", 2);
				copyMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
				copyMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
				copyMat.SetInt("_ZWrite", 0);
				copyMat.DisableKeyword("_ALPHATEST_ON");
				copyMat.EnableKeyword("_ALPHABLEND_ON");
				copyMat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
				copyMat.SetColor("_Color", color);
				copyMat.renderQueue = 3000;
			}
		}

		// 获得颜色
		public Color GetColor() {
			return _color;
		}

		// 设置颜色
		public void SetColor(Color c) {
			// Replaces the whole color, alpha included, and resets the ratio to 1.
			_color = c;
			_colorRatio_ = 1;

			for(int i = 0; i < copyMatList.Count; ++i)
			{
				Material copyMat = copyMatList[i];
				copyMat.color = _color;
			}
		}

		// 设置颜色
		public void SetColor(Color c, float ratio) {	

			// With Custom/FocusDiffuse the ratio goes into alpha; with Standard, red at ratio 0.5
			// gives emission (0.5, 0, 0); with any other shader name nothing is stored or changed.
			if(effectShaderName == "Custom/FocusDiffuse")
			{
				_color = c;
				_colorRatio_ = ratio;
				for(int i = 0; i < copyMatList.Count; ++i)
				{
					Material copymat = copyMatList[i];

					Color bb = _color;
					bb.a = _colorRatio_;
					copymat.color = bb;
				}
			}
			else if(effectShaderName == "Standard")
			{
				_color = c;
				_colorRatio_ = ratio;

				Color bb = _color;
				bb.r = bb.r * _colorRatio_;
				bb.g = bb.g * _colorRatio_;
				bb.b = bb.b * _colorRatio_;
				
				for(int i = 0; i < copyMatList.Count; ++i)
				{
					Material copymat = copyMatList[i];
					copymat.EnableKeyword ("_EMISSION");
					copymat.SetColor ("_EmissionColor",bb);
				}
			}
		}

		// 从当前的透明度渐渐完好
		public void Fade(float val1, float val2, float time, FadeEndDelegate cb) {
			// Only records the fade; Update advances it each frame, and the other overload clears
			// any earlier callback.
			_fade_actived = true;
			_fade_start = val1;
			_fade_end = val2;
			_fade_time = time;
			FadeEndCB = cb;
			_fade_curTime = 0.0f;
		}

		// 从当前的透明度渐渐完好
		public void Fade(float val1, float val2, float time) {
			_fade_actived = true;
			_fade_start = val1;
			_fade_end = val2;
			_fade_time = time;
			FadeEndCB = null;
			_fade_curTime = 0.0f;
		}

		// 停止透明度动画
		public void StopFade() {
			_fade_actived = false;
			_fade_start = 0.0f;
			_fade_end = 0.0f;
			_fade_time = 0.0f;
			_fade_curTime = 0.0f;

			// Flash and StopFlash call this first, so they also fire a pending callback such as
			// the one FadeOut installs.
			if (this.FadeEndCB != null) {
				this.FadeEndCB(this);
			}
		}

		// 逐渐消失
		public void FadeOut() {
			FadeOut(1.0f);
		}

		// 逐渐消失
		public void FadeOut(float time) {
			// Fades from 1 to 0, then hides every modified object and has ModifierManager destroy
			// this modifier.
			Fade(1.0f, 0.0f, time, delegate (MaterialModifier mod) {
				List<BaseObject> boList = GetObjects();
				for (int i = 0; i < boList.Count; i++) {
					boList[i].Show(false);
				}
				ModifierManager.Instance.DestroyModifier(mod);	// 完成淡出后销毁自己 
			});
		}

		// 逐渐出现
		public void FadeIn() {
			FadeIn(1.0f);
		}

		// 逐渐出现
		public void FadeIn(float time) {
			// Objects are shown before the fade starts, so the rise from 0 to 1 is visible.
			List<BaseObject> boList = GetObjects();
			for (int i = 0; i < boList.Count; i++) {
				boList[i].Show(true);
			}
			Fade(0.0f, 1.0f, time, delegate (MaterialModifier mod) {
				ModifierManager.Instance.DestroyModifier(mod);	// 完成淡入后销毁自己
			});
		}

		// 闪烁
		public void Flash(float val1, float val2, float time) {
			// Stores the flash range and starts the first fade from val1 to val2; Update then
			// alternates direction.
			StopFade();

			_flash_actived = true;
			_flash_start = val1;
			_flash_end = val2;
			_flash_time = time;
			_flash_dir = 1.0f;

			Fade(val1, val2, time);
		}

		// 停止闪烁
		public void StopFlash() {
			StopFade();
			
			_flash_actived = false;
			_flash_start = 0.0f;
			_flash_end = 0.0f;
			_flash_time = 0.0f;
			_flash_dir = 1.0f;
		}
		
		// 从当前的颜色渐渐变成其他颜色
		public void ColorFade(Color color, float val1, float val2, float time, ColorFadeEndDelegate cb) {
			_colorFade_actived = true;
			_colorFade_color = color;
			_colorFade_start = val1; 
			_colorFade_end = val2;
			_colorFade_time = time;
			_colorFade_curTime = 0.0f;
			ColorFadeEndCB = cb;
		}

		// 从当前的颜色渐渐变成其他颜色
		public void ColorFade(Color color, float val1, float val2, float time) {
			_colorFade_actived = true;
			_colorFade_color = color;
			_colorFade_start = val1; 
			_colorFade_end = val2;
			_colorFade_time = time;
			_colorFade_curTime = 0.0f;
			ColorFadeEndCB = null;
		}

		// 停止颜色渐变
		public void StopColorFade() {
			_colorFade_actived = false;
			_colorFade_start = 0.0f;
			_colorFade_end = 0.0f;
			_colorFade_time = 0.0f;

			if (this.ColorFadeEndCB != null) {
				this.ColorFadeEndCB(this);
			}
		}
		
		// 颜色闪烁
		public void ColorFlash(Color color, float val1, float val2, float time = 1f) {
			// Same scheme as Flash, but for the color ratio.
			StopColorFade();

			_colorFlash_actived = true;
			_colorFlash_color = color;
			_colorFlash_start = val1;
			_colorFlash_end = val2;
			_colorFlash_time = time;
			_colorFlash_dir = 1.0f;

			ColorFade(color, val1, val2, time);
		}

		// 停止颜色闪烁
		public void StopColorFlash() {
			StopColorFade();

			_colorFlash_actived = false;
			_colorFlash_start = 0.0f;
			_colorFlash_end = 0.0f;
			_colorFlash_time = 0.0f;
			_colorFlash_dir = 1.0f;
		}

		private void Update() {
			if(_waitInitObject != null && _waitInitObject.cachedRenderers != null)
			{
				// Placed first, so an object whose renderers have just been cached gets its copies
				// before this frame's fades touch them.
				applyModify(_waitInitObject);
				_waitInitObject = null;
			}

			// 透明度渐变
			if (_fade_actived == true) {
				_fade_curTime += Time.deltaTime;
				float delta = _fade_end - _fade_start;
				// Linear interpolation: with start 1, end 0 and time 2, it gives 0.75 after 0.5 s;
				// once it reaches or passes the end, the value snaps to the end and StopFade fires
				// the callback.
				float trans = _fade_start + delta / _fade_time * _fade_curTime;
				bool bEnd = false;
				if (delta >= 0) {
					if (trans - _fade_end >= 0) {
						bEnd = true;
					}
				} else {
					if (trans - _fade_end <= 0) {
						bEnd = true;
					}
				}
				if (bEnd == true) {
					SetTransparency(_fade_end);
					StopFade();
				} else {
					SetTransparency(trans);
				}
			}

			// 透明度闪烁
			if (true == _flash_actived && false == _fade_actived) {
				// Runs in the same frame a fade ends; the direction flips first, so with start 0.2
				// and end 1 the fades go 0.2→1 (from Flash), then 1→0.2, then 0.2→1 again.
				_flash_dir = -_flash_dir;
				if (_flash_dir > 0) {
					Fade(_flash_start, _flash_end, _flash_time);
				} else {
					Fade(_flash_end, _flash_start, _flash_time);
				}
			}

			// 颜色渐变
			if (true == _colorFade_actived) {
				_colorFade_curTime += Time.deltaTime;
				float delta = _colorFade_end - _colorFade_start;
				// Same interpolation as the transparency fade, but the value is the ratio passed
				// to SetColor with the fade color.
				float ratio = _colorFade_start + delta / _colorFade_time * _colorFade_curTime;
				bool bEnd = false;
				if (delta >= 0) {
					if (ratio - _colorFade_end >= 0) {
						bEnd = true;
					}
				} else {
					if (ratio - _colorFade_end <= 0) {
						bEnd = true;
					}
				}
				if (bEnd == true) {
					SetColor(_colorFade_color, _colorFade_end);
					StopColorFade();
				} else {
					SetColor(_colorFade_color, ratio);
				}
			}

			// 颜色闪烁
			if (true == _colorFlash_actived && false == _colorFade_actived) {
				// Restarts the color fade in alternating directions, in the same way as the
				// transparency flash.
				_colorFlash_dir = -_colorFlash_dir;
				if (_colorFlash_dir > 0) { 
					ColorFade(_colorFlash_color, _colorFlash_start, _colorFlash_end, _colorFlash_time);
				} else {
					ColorFade(_colorFlash_color, _colorFlash_end, _colorFlash_start, _colorFlash_time);
				}
			}
		}
	}
}
