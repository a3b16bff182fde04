//此脚本主要用以处理监控项
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using LitJson;


namespace Dranonor
{
	/// <summary>
	/// Drives a monitor display each frame from the configuration. On the first _Update it reads
	/// the "showMapping" object from jsonDataRoot into a list, writing each entry's key into that
	/// entry as "name", and takes the parent placement as the data source. Each frame it sends
	/// every entry to updateText, updateImage or updateProgressBar according to its "type". Each
	/// update method first calls checkValueUpdate, which compares a string form of the raw value
	/// with the last one stored under the entry's name, so a widget is rewritten only when its
	/// value changed.
	/// </summary>
	public class MonitorShower : MonitorShowerBase
	{

		//发生数据路径的节点
		public Placement moniterObj;
		//所用配置数据中的monitor的部分
		public JsonData monitorConfig;



		/// <summary>
		/// Last string form of each entry's raw value, keyed by the config "name" and shared by all
		/// update methods.
		/// </summary>
		Dictionary<string ,string> _checkBuffer = new Dictionary<string ,string>();
		/// <summary>
		/// Parsed "styleConfig" thresholds and colors per entry name, sorted by threshold and built
		/// once on first use.
		/// </summary>
		Dictionary<string ,List<KeyValuePair<float ,Color> >> _progressBarColorConfig = new Dictionary<string ,List<KeyValuePair<float ,Color> >>();//进度条颜色配置

		public List<JsonData> showMapping;//要展示的项

		/// <summary>
		/// The buffer starts with no entry, so the lookup yields null, which never equals strValue
		/// (at least string.Empty). The first check for a name therefore returns true. The new
		/// string is always stored, so a second call in the same frame returns false.
		/// </summary>
		public bool checkValueUpdate(Placement obj ,JsonData config)
		{


			object valueOrigin = getOriginValue(obj ,config);


			string strValue = string.Empty;

			Type type = null;
			if(valueOrigin != null) {
				type = valueOrigin.GetType();
			}

			if(valueOrigin == null) {
				strValue = string.Empty;
			} else if(type == Util.GetTypeBuffer("string")) {
				strValue = (string)valueOrigin;
			} else if(type == Util.GetTypeBuffer("bool")) {
				strValue = valueOrigin.ToString();
			} else if(type == Util.GetTypeBuffer("int")) {
				strValue = valueOrigin.ToString();
			} else if(type == Util.GetTypeBuffer("float")) {
				strValue = valueOrigin.ToString();
			} else if(type == Util.GetTypeBuffer("List<float>")) {
				// A list of 0.5 and 2 becomes "0.5,2".
				strValue = string.Join(",", ((List<float>)valueOrigin).ConvertAll(f => f.ToString()).ToArray());
			}

			string strValueCache;
			_checkBuffer.TryGetValue((string)config["name"] ,out strValueCache);
			bool result = !(strValueCache == strValue);
			_checkBuffer[(string)config["name"]] = strValue;

			return result;

		}



		public void updateText(Placement obj ,JsonData config)
		{
			// When the value is unchanged, the widget keeps its previous text and color.
			if(!checkValueUpdate(obj ,config)) {
				return;
			}

			string tagName = (string)config["name"];

			object valueControlled = getValue(obj ,config);
			string strValue = string.Empty;
			Color fontColor = Color.white;
			bool needSetFontColor = false;

			if(valueControlled == null) {
				strValue = string.Empty;
			} else if(valueControlled.GetType() == Util.GetTypeBuffer("string")) {
				strValue = (string)valueControlled;
			} else if(valueControlled.GetType() == Util.GetTypeBuffer("JsonData")) {
				JsonData jsonData = (JsonData)valueControlled;

				if(jsonData.IsString) {
					strValue = (string)jsonData;
				} else if(jsonData.IsObject) {

					// In object form, "text" takes precedence; otherwise the raw value is cast to
					// string.
					if(jsonData.ContainsKey("text")) {
						strValue = (string)jsonData["text"];
					} else {
						object valueOrigin = getOriginValue(obj ,config);
						strValue = (string)valueOrigin;
					}

					if(jsonData.ContainsKey("fontColor")) {
						JsonData jsonArrColor = jsonData["fontColor"];

						// fontColor holds three or four numbers; alpha stays 1 from Color.white
						// when only RGB are given.
						fontColor.r = float.Parse(jsonArrColor[0].ToString());
						fontColor.g = float.Parse(jsonArrColor[1].ToString());
						fontColor.b = float.Parse(jsonArrColor[2].ToString());
						if(jsonArrColor.Count > 3) {
							fontColor.a = float.Parse(jsonArrColor[3].ToString());
						}
						needSetFontColor = true;
					}
				}
			}

			WidgetText textShower = GetText(tagName);
			if(textShower != null) {
				textShower.text = strValue;
				if(needSetFontColor) {
					textShower.color = fontColor;
				}
			} else {
				Debug.Log("没有找到Text[" + tagName + "]");
			}
		}



		public void updateImage(Placement obj ,JsonData config)
		{

			if(!checkValueUpdate(obj ,config)) {
				return;
			}

			string tagName = (string)config["name"];
			object valueControlled = getValue(obj ,config);

		}


		public void updateProgressBar(Placement obj ,JsonData config)
		{
			if(!checkValueUpdate(obj ,config)) {
				return;
			}

			string tagName = (string)config["name"];

			// A null value is read as "0".
			string valueString = (string)getValue(obj ,config);
			if(valueString == null) {
				valueString = "0";
			}

			float value = float.Parse(valueString.ToString());
			float min = float.Parse(config["min"].ToString());
			float max = float.Parse(config["max"].ToString());

			// With value 30, min 20 and max 70, the coefficient is 0.2 and percent is 20. Values
			// at or below min become 0.0001 (percent 0), and values above max are clamped to 1.
			float valueCoefficient = (value - min) / (max - min);
			if(valueCoefficient <= 0) {
				valueCoefficient = 0.0001f;
			}

			if(valueCoefficient > 1) {
				valueCoefficient = 1;
			}
			
			int percent = (int)Math.Round(valueCoefficient * 100f);
			WidgetProgress prg = GetProgress(tagName);
			prg.SetValue(percent);

			if(config.ContainsKey("styleConfig")) {
				//获取当前监控项颜色的配置，如果没有则加载，如果已加载则复用
				List<KeyValuePair<float ,Color> > colorConfig;
				if(!_progressBarColorConfig.ContainsKey(tagName)) {
					colorConfig = new List<KeyValuePair<float ,Color>>();

					JsonData cfgStyleConfig = config["styleConfig"];
					//添加颜色数据
					foreach(KeyValuePair<string ,JsonData> item in cfgStyleConfig.Inst_Object) {
						Color color = Color.white;

						color.r = float.Parse(item.Value[0].ToString());
						color.g = float.Parse(item.Value[1].ToString());
						color.b = float.Parse(item.Value[2].ToString());
						if(item.Value.Count > 3) {
							color.a = float.Parse(item.Value[3].ToString());
						}

						colorConfig.Add(new KeyValuePair<float ,Color>(float.Parse(item.Key) ,color));
					}

					//根据百分比颜色值排序
					colorConfig.Sort(delegate(KeyValuePair<float ,Color> a ,KeyValuePair<float ,Color> b)
					{
						return a.Key > b.Key ? 1 : -1;
					});

					_progressBarColorConfig[tagName] = colorConfig;	//	设置到缓存
				}
				// The cache is keyed by name, so a later change to styleConfig is not parsed
				// again.
				colorConfig = _progressBarColorConfig[tagName];

				//根据百分比匹配合适的颜色
				int iMatchedIdx = colorConfig.Count - 1;
				for(int i = 0; i < colorConfig.Count; ++i) {
					if(valueCoefficient <= colorConfig[i].Key) {
						iMatchedIdx = i;
						break;
					}
				}
				Color colorMatched = colorConfig[iMatchedIdx].Value;

				prg.SetColor(colorMatched);

			}
		}

		override public void _Update()
		{
			// Runs only once, because showMapping stays non-null afterwards. It also writes "name"
			// into the shared config objects.
			if(showMapping == null) {
				JsonData cfgShowMapping = jsonDataRoot["showMapping"];
				showMapping = new List<JsonData>();
				IDictionary<string ,JsonData> items = cfgShowMapping.Inst_Object;
				foreach(KeyValuePair<string ,JsonData> item in items) {
					cfgShowMapping[item.Key]["name"] = item.Key;
					showMapping.Add(cfgShowMapping[item.Key]);
				}

				moniterObj = GetParent();

			}


			for(int i = 0; i < showMapping.Count; ++i) {
				JsonData showMap = showMapping[i];

				string valueType = (string)showMap["type"];


				if(valueType == "text") {
					updateText(moniterObj ,showMap);
				}

				if(valueType == "image") {
					updateImage(moniterObj ,showMap);
				} else if(valueType == "progressBar") {
					updateProgressBar(moniterObj ,showMap);

				}
			}

			// The base update runs after every entry has been refreshed.
			base._Update();
		}
	}

}
