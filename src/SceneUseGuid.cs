/*
 * Steps through a three-page on-screen guide. guideStep, from 1 to 4, chooses the page and button
 * that showGuide shows. nextStep advances up to 4 and redraws, and startMomoda jumps straight to
 * 4. While SceneData.showMobileGuide is set, the touch scripts call hiddenAll when a finger moves
 * and showGuide when it lifts. Step 4 clears that flag, which ends the guide.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Dranonor
{
	public class SceneUseGuid : MonoBehaviour
	{

		public static SceneUseGuid Instance{ get; private set;}
		public GameObject guide1;
		public GameObject guide2;
		public GameObject guide3;
		public GameObject btnNextStep;
		public int guideStep;
		public GameObject btnStart;

		// Use this for initialization
		void Awake ()
		{
			Instance = this;
			guideStep = 1;
		}

		/// <summary>
		/// Each showGuide method null-checks only its own page; the other two must be assigned.
		/// </summary>
		public void showGuide1(){
			if (guide1 != null) {
				guide1.gameObject.SetActive (true);
				guide2.gameObject.SetActive (false);
				guide3.gameObject.SetActive (false);
			}
		}
		public void showGuide2(){
			if (guide2 != null) {
				guide1.gameObject.SetActive (false);
				guide2.gameObject.SetActive (true);
				guide3.gameObject.SetActive (false);
			}
		}
		public void showGuide3(){
			if (guide3 != null) {
				guide1.gameObject.SetActive (false);
				guide2.gameObject.SetActive (false);
				guide3.gameObject.SetActive (true);
			}
		}

		public void hiddenGuide1(){
			if (guide1 != null) {
				guide1.gameObject.SetActive (false);
			}
		}
		public void hiddenGuide2(){
			if (guide2 != null) {
				guide2.gameObject.SetActive (false);
			}
		}
		public void hiddenGuide3(){
			if (guide3 != null) {
				guide3.gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Has no null checks, so all three pages and both buttons must be assigned.
		/// </summary>
		public void hiddenAll(){
			guide1.gameObject.SetActive (false);
			guide2.gameObject.SetActive (false);
			guide3.gameObject.SetActive (false);
			setBtnVisable (false);
			setBtnStartVisable (false);
		}

		/// <summary>
		/// Steps 1 and 2 show the next button, step 3 shows the start button, and any other value
		/// changes nothing.
		/// </summary>
		public void showGuide(){
			if (guideStep == 1) {
				showGuide1 ();
				setBtnVisable (true);
			}
			if (guideStep == 2) {
				showGuide2 ();
				setBtnVisable (true);
			}
			if (guideStep == 3) {
				showGuide3 ();
				setBtnStartVisable (true);
			}
			if (guideStep == 4) {
				hiddenAll ();
				SceneData.showMobileGuide = false;
			}
		}

		public void nextStep(){
			// The step stops at 4, so later calls only hide everything again.
			if (guideStep == 1 || guideStep==2 || guideStep==3) {
				guideStep++;
			}
			hiddenAll ();
			showGuide ();
		}

		/// <summary>
		/// Leaves SceneData.showMobileGuide set; showGuide clears it on the next finger release.
		/// </summary>
		public void startMomoda(){
			guideStep = 4;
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
