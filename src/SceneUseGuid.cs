using UnityEngine;
using UnityEngine.UI;
namespace Dranonor
{
	public class SceneUseGuid : MonoBehaviour
	{

		public static SceneUseGuid Instance{ get; private set;}
		public GameObject guid1;
		public GameObject guid2;
		public GameObject guid3;
		public GameObject btnNextStep;
		public int guidStep;
		public GameObject btnStart;

		// Use this for initialization
		void Awake ()
		{
			Instance = this;
			guidStep = 1;
		}

		public void showGuid1(){
			if (guid1 != null) {
				guid1.gameObject.SetActive (true);
				guid2.gameObject.SetActive (false);
				guid3.gameObject.SetActive (false);
			}
		}
		public void showGuid2(){
			if (guid2 != null) {
				guid1.gameObject.SetActive (false);
				guid2.gameObject.SetActive (true);
				guid3.gameObject.SetActive (false);
			}
		}
		public void showGuid3(){
			if (guid3 != null) {
				guid1.gameObject.SetActive (false);
				guid2.gameObject.SetActive (false);
				guid3.gameObject.SetActive (true);
			}
		}

		public void hiddenGuid1(){
			if (guid1 != null) {
				guid1.gameObject.SetActive (false);
			}
		}
		public void hiddenGuid2(){
			if (guid2 != null) {
				guid2.gameObject.SetActive (false);
			}
		}
		public void hiddenGuid3(){
			if (guid3 != null) {
				guid3.gameObject.SetActive (false);
			}
		}

		public void hiddenAll(){
			guid1.gameObject.SetActive (false);
			guid2.gameObject.SetActive (false);
			guid3.gameObject.SetActive (false);
			setBtnVisable (false);
			setBtnStartVisable (false);
		}

		public void showGuid(){
			if (guidStep == 1) {
				showGuid1 ();
				setBtnVisable (true);
			}
			if (guidStep == 2) {
				showGuid2 ();
				setBtnVisable (true);
			}
			if (guidStep == 3) {
				showGuid3 ();
				setBtnStartVisable (true);
			}
			if (guidStep == 4) {
				hiddenAll ();
				SceneData.showMobileGuid = false;
			}
		}

		public void nextStep(){
			if (guidStep == 1 || guidStep==2 || guidStep==3) {
				guidStep++;
			}
			hiddenAll ();
			showGuid ();
		}

		public void startMomoda(){
			guidStep = 4;
			hiddenAll ();
		}

		public void setBtnVisable(bool b){
			btnNextStep.gameObject.SetActive (b);
		}
		public void setBtnStartVisable(bool b){
			btnStart.gameObject.SetActive (b);
		}

	}

}
