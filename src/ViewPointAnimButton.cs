/*
 * Drives one list entry for a ViewPointAnim. It shows the name, key count and total time, swaps
 * the name label for an input field while renaming, and shows a play button only when the entry is
 * selected and has keys. Selection is shared through ViewPointAnimManager.animIdx, which holds the
 * entry's sibling index under its parent. Selecting first broadcasts Deselect to every sibling.
 * Name edits are saved through ViewPointAnimPanel.SaveAnims, and playing turns the keys into a
 * JSON array for SnapshotAnimTools.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;

namespace Dranonor
{
    public class ViewPointAnimButton : ViewPointButton
    {
        private Text animName;
        private Text animKeys;
        private Text animTime;
        private InputField txtName;
        private Button btnPlay;

        private GameObject btnPlayObj;
        private GameObject lblNameObj;
        private GameObject txtNameObj;

        private bool isEditing = false;

        private ViewPointAnim vpAnim;

        /// <summary>
        /// Each lookup assumes the prefab has children with these names; the input field and the
        /// play button start hidden.
        /// </summary>
        void Awake()
        {
            animName = transform.FindChild( "lbl_name" ).GetComponent<Text>();
            animKeys = transform.FindChild( "lbl_keys" ).GetComponent<Text>();
            animTime = transform.FindChild( "lbl_time" ).GetComponent<Text>();
            txtName = transform.FindChild( "txt_name" ).GetComponent<InputField>();
            btnPlay = transform.FindChild( "btn_play" ).GetComponent<Button>();

            lblNameObj = transform.FindChild( "lbl_name" ).gameObject;
            txtNameObj = transform.FindChild( "txt_name" ).gameObject;

            txtNameObj.SetActive( false );
            btnPlayObj = transform.FindChild( "btn_play" ).gameObject;
            btnPlayObj.SetActive( false );

            txtName.onEndEdit.AddListener( OnEditNameEnd );
            btnPlay.onClick.AddListener( OnClickPlay );

            // bgImage and the colours come from ViewPointButton; SetSelect and Deselect tint this
            // image.
            bgImage = GetComponent<Image>();
        }

        // 显示或者刷新动画信息
        public void ResetInfo()
        {
            animName.text = vpAnim.animName;
            // Until the keys are loaded, these show the stored count and time.
            animKeys.text = vpAnim.GetAnimKeyCount().ToString() + "帧";
            animTime.text = vpAnim.GetAnimTime().ToString() + "秒";

            // Only the selected entry re-shows its play button here; this method never hides it.
            if( ViewPointAnimManager.Instance.animIdx == transform.GetSiblingIndex() )
            {
                // 当前选中的正激活的动画
                if( vpAnim.keys.Count > 0 )
                {
                    btnPlayObj.SetActive( true );
                }
            }
        }

        // 设置动画信息
        public void SetViewPointAnim( ViewPointAnim anim )
        {
            vpAnim = anim;
            ResetInfo();
        }

        public ViewPointAnim GetViewPointAnim()
        {
            return vpAnim;
        }

        // 取消选中当前动画
        public void Deselect()
        {
            bgImage.color = normalColor;
            if( isEditing )
            {
                // Ending an edit also saves the whole list.
                EndEditName();
            }
            btnPlayObj.SetActive( false );
        }

        public override void Select()
        {
            int selectIdx = ViewPointAnimManager.Instance.animIdx;
            SetSelect();

            if( vpAnim == null )
            {
                Debug.Log( "vpAnim is null" );
                return;
            }
        }

        public void SetSelect()
        {
            // Reaches every child of the parent, this one included, so the highlight ends on this
            // entry alone; DontRequireReceiver avoids errors for objects without Deselect.
            transform.parent.BroadcastMessage( "Deselect", SendMessageOptions.DontRequireReceiver );
            bgImage.color = focusColor;
            // animIdx is a sibling index, so reordering or inserting items must keep it in step.
            ViewPointAnimManager.Instance.animIdx = transform.GetSiblingIndex();

            // 激活播放按钮
            if( vpAnim.keys.Count > 0 )
            {
                btnPlayObj.SetActive( true );
            }
        }

        public void EditAnim()
        {

            transform.parent.BroadcastMessage( "Deselect" );
            Select();

            // Switches from the animation list to the key editor for this animation.
            ViewPointKeyPanel.Instance.ShowPanel( vpAnim );
            ViewPointAnimPanel.Instance.HidePanel();
        }

        public void StartEditName()
        {
            txtName.text = vpAnim.animName;
            lblNameObj.SetActive( false );
            txtNameObj.SetActive( true );

            // Deselect checks this flag to close the editor.
            isEditing = true;

            // 隐藏播放按钮
            btnPlayObj.SetActive( false );
        }

        public void EndEditName()
        {
            // txtName already holds either the accepted new name or the restored old one, as set
            // by OnEditNameEnd.
            animName.text = txtName.text;
            lblNameObj.SetActive( true );
            txtNameObj.SetActive( false );

            isEditing = false;

            // 恢复播放按钮
            if( vpAnim.keys.Count > 0 )
            {
                btnPlayObj.SetActive( true );
            }

            ViewPointAnimPanel.Instance.SaveAnims();
        }

        public void OnClickPlay()
        {
            if( vpAnim.keys.Count <= 0 )
            {
                return;
            }

            //读取关键帧播放动画
            JsonData array = new JsonData();
            for( int i = 0; i < vpAnim.keys.Count; i++ )
            {
                JsonData jd = vpAnim.keys[i].ToJson();
                array.Add( jd );
            }

            // For keys k0 and k1 this is one string holding a two-element array of their ToJson
            // objects, in list order.
            string sceneInfo = array.ToJson();

            SnapshotAnimTools.Instance.Play( sceneInfo );

            ViewPointAnimMenu.Instance.ShowPlayMenu( true );
            ViewPointAnimPanel.Instance.HidePanel();
        }

        public void OnClickStop()
        {
            SnapshotAnimTools.Instance.Stop();
        }

        /// <summary>
        /// Empty input, an unchanged name or a name already used by another entry restores the old
        /// name; otherwise the new name goes to both widgets and to the animation. Every path
        /// closes the editor through EndEdit.
        /// </summary>
        private void OnEditNameEnd( string input )
        {
            if( string.IsNullOrEmpty( input ) )
            {
                animName.text = vpAnim.animName;
                txtName.text = vpAnim.animName;
                StartCoroutine( EndEdit() );
                return;
            }

            if( input == vpAnim.animName )
            {
                StartCoroutine( EndEdit() );
                return;
            }

            // The current entry cannot be the match here, because an unchanged name already
            // returned above.
            if( ViewPointAnimPanel.Instance.CheckSameName( input ) )
            {
                animName.text = vpAnim.animName;
                txtName.text = vpAnim.animName;
                StartCoroutine( EndEdit() );
                return;
            }

            animName.text = input;
            txtName.text = input;
            vpAnim.animName = input;

            StartCoroutine( EndEdit() );
        }

        IEnumerator EndEdit()
        {
            // EndEditName runs after this frame ends instead of inside the onEndEdit callback.
            yield return new WaitForEndOfFrame();
            EndEditName();
        }
    }
}
