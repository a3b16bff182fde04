/*
 * Runs a loading-screen progress bar, exposed through a static Instance, that shows a fill amount
 * and a percentage. Every three seconds it shows a randomly picked message. Hide keeps it on
 * screen for two more seconds before it is deactivated.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Dranonor
{
	public class MobileProgressBar: MonoBehaviour {
		//进度条背后的图片组件
		public Image progressBg;
		//进度百分比文本
		public Text progressPercent;
		//进度信息文本
		public Text progressInfo;
		//进度信息文本条目
		public string[] stepInfo;

		public static MobileProgressBar Instance{ get; private set;}

		// Use this for initialization
		void Awake ()
		{
			Instance = this;
			stepInfo = new string[]{"正在给街边的车辆加油","正在天空中生成云朵","正在召集小伙伴种树","街边的帅哥美女正在搭讪","正在启动发电机","工人正在安装管道","正在为空调加氟利昂","正在疏通下水道","前方警察正在处理交通事故","大风正在刮走雾霾","正在给街边花草洒水","正在安装楼宇内的灯管","正在分类处理垃圾"};
		}

		void Start () {
			InvokeRepeating("setProgressInfo", 0.0f, 3.0f);
		}

		public void setProgress(float p){
			if (progressBg != null) {
				progressBg.fillAmount = p;
				// p is a fraction: 0.456 fills the bar 0.456 and shows 46%.
				progressPercent.text = (p*100).ToString("F0")+"%";
			}
		}

		/** 
		 * 更改文本
		 */
		public void setProgressInfo(){
			int index = 0;
			System.Random rd = new System.Random();
			// The upper bound of Next is exclusive, so the index runs from 0 to 11.
			index = rd.Next(0,12);
			progressInfo.text = stepInfo[index];
		}

		public void Hide(){
			Invoke ("HidePanel", 2.0f);
		}

		public void HidePanel()
		{
			this.gameObject.SetActive (false);
			// Only this component is destroyed; its GameObject stays in the scene, inactive.
			Destroy (this);
		}

	}

}
