/*
 * Manages the list of viewpoint animations. Each child of itemsTrans is a button wrapping one
 * ViewPointAnim, and the child order is the list order. Button handlers add, insert, rename, edit,
 * move and delete entries, using ViewPointAnimManager.animIdx as the selected index, and most of
 * them end by posting the whole list to the web service. Loading fetches the list summary,
 * rebuilds the buttons from it, and then fetches each animation's keys one request at a time.
 * Responses are JSON with a boolean state and a content field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Text.RegularExpressions;

namespace Dranonor
{
    public class ViewPointAnimPanel : MonoBehaviour
    {
        public static ViewPointAnimPanel Instance { get; set; }

        public GameObject buttonPrefab;
        public Transform itemsTrans;

        public GameObject animPanel;
        public GameObject keyPanel;

        #region MonoBehivior
        void Awake()
        {
            Instance = this;
            if( buttonPrefab == null )
            {
                // Falls back to the prefab under Resources when none is assigned in the Inspector.
                buttonPrefab = Resources.Load<GameObject>( "uGUI/ViewPoint/FilmButton" );
                if( buttonPrefab == null )
                {
                    Debug.LogError( "FilmButton prefab is null!" );
                }
            }
        }

        #endregion

        public void ShowPanel()
        {
            animPanel.SetActive( true );

            // Refreshes every entry's labels from its animation, for example counts that changed
            // after its keys loaded.
            for( int i = 0; i < itemsTrans.childCount; i++ )
            {
                ViewPointAnimButton vpButton = itemsTrans.GetChild( i ).GetComponent<ViewPointAnimButton>();
                vpButton.ResetInfo();
            }
        }

        public void HidePanel()
        {
            animPanel.SetActive( false );
        }

        /// <summary>
        /// Returns true if any entry already has this name, including the entry being renamed.
        /// </summary>
        public bool CheckSameName( string name )
        {
            for( int i = 0; i < itemsTrans.childCount; i++ )
            {
                ViewPointAnim anim = itemsTrans.GetChild( i ).GetComponent<ViewPointAnimButton>().GetViewPointAnim();
                if( name == anim.animName )
                {
                    return true;
                }
            }
            return false;
        }

        public string GetAnimName()
        {
            // Matches names made of the two-character prefix followed only by digits.
            Regex reg = new Regex( @"^动画\d+$" );
            int max = 0;
            for( int i = 0; i < itemsTrans.childCount; i++ )
            {
                ViewPointAnim anim = itemsTrans.GetChild( i ).GetComponent<ViewPointAnimButton>().GetViewPointAnim();
                if( reg.IsMatch( anim.animName ) )
                {
                    // Substring(2) drops the prefix; with entries ending in 3 and 7 plus one
                    // custom name, max becomes 7 and the result ends in 8, while an empty list
                    // yields 1. A digit run too long for int makes int.Parse throw
                    // OverflowException.
                    int idx = int.Parse( anim.animName.Substring( 2 ) );
                    if( max < idx )
                    {
                        max = idx;
                    }
                }
            }
            max += 1;
            return "动画" + max;
        }

        ///////////////////////// JSON ///////////////////
        #region JSON

        public void LoadAnims()
        {
            StartCoroutine( LoadJsonFromWeb() );
        }

        public void SaveAnims()
        {
            StartCoroutine( SaveJsonToWeb() );
        }

        // 生成Button
        ViewPointAnimButton CreateViewPointAnimButton( ViewPointAnim vpAnim, int idx )
        {
            // An idx of -1 appends at the end; otherwise the new button goes right after idx, so
            // animIdx 2 places it at sibling 3.
            GameObject obj = Instantiate( buttonPrefab );
            obj.transform.SetParent( itemsTrans );
            if(idx != -1)
            {
                obj.transform.SetSiblingIndex(idx + 1);
            }
            ViewPointAnimButton btn = obj.GetComponent<ViewPointAnimButton>();
            if( btn == null )
            {
                btn = obj.AddComponent<ViewPointAnimButton>();
            }
            btn.SetViewPointAnim( vpAnim );
            return btn;
        }

        public void OnClickNew()
        {
            ViewPointAnim anim = new ViewPointAnim();
            // New entries are appended and then selected, which moves animIdx to their index.
            ViewPointAnimButton btn = CreateViewPointAnimButton( anim , -1);
            btn.SetSelect();
            SaveAnims();
        }

        public void OnClickInsert()
        {
            // With nothing selected (-1), this behaves like OnClickNew.
            int idx = ViewPointAnimManager.Instance.animIdx;
            ViewPointAnim anim = new ViewPointAnim();
            ViewPointAnimButton btn = CreateViewPointAnimButton( anim, idx );
            btn.SetSelect();
            SaveAnims();
        }

        public void OnClickRename()
        {
            int idx = ViewPointAnimManager.Instance.animIdx;
            // Ignores a -1 or out-of-range selection.
            if( idx >= 0 && idx < itemsTrans.childCount )
            {
                ViewPointAnimButton vpBtn = itemsTrans.GetChild( idx ).GetComponent<ViewPointAnimButton>();
                vpBtn.StartEditName();
            }
        }

        public void OnClickEdit()
        {
            int idx = ViewPointAnimManager.Instance.animIdx;
            if( idx >= 0 && idx < itemsTrans.childCount )
            {
                ViewPointAnimButton vpBtn = itemsTrans.GetChild( idx ).GetComponent<ViewPointAnimButton>();
                vpBtn.EditAnim();
            }
        }

        public void OnClickUp()
        {
            int idx = ViewPointAnimManager.Instance.animIdx;
            
            // 超出范围
            if( idx > 0 )
            {
                // Swaps with the entry above, and animIdx follows so the same entry stays
                // selected; at the top nothing moves, but the list is still saved.
                itemsTrans.GetChild( idx ).SetSiblingIndex( idx - 1 );
                ViewPointAnimManager.Instance.animIdx--;
            }

            // 保存到文件
            SaveAnims();
        }

        public void OnClickDown()
        {
            int idx = ViewPointAnimManager.Instance.animIdx;
            
            // 超出范围
            if( idx >= 0 && idx < itemsTrans.childCount - 1 )
            {
                // Stops at the last entry; animIdx follows the moved entry.
                itemsTrans.GetChild( idx ).SetSiblingIndex( idx + 1 );
                ViewPointAnimManager.Instance.animIdx++;
            }

            // 保存到文件
            SaveAnims();
        }

        public void OnClickDelete()
        {
            // 删除对应实例，调用保存文件
            StartCoroutine( DeleteViewPointAnim() );
        }

        IEnumerator DeleteViewPointAnim()
        {
            int idx = ViewPointAnimManager.Instance.animIdx;

            if( idx != -1 )
            {
                // dir is read before destruction because it names the per-animation data to remove
                // on the server.
                string animURL = itemsTrans.GetChild( idx ).GetComponent<ViewPointAnimButton>().GetViewPointAnim().dir;
                // Destroy is deferred, so the child stays under itemsTrans for now; the tag makes
                // SaveJsonToWeb skip it meanwhile.
                itemsTrans.GetChild( idx ).tag = "Finish";
                Destroy( itemsTrans.GetChild( idx ).gameObject );
                yield return new WaitForEndOfFrame();

                // 选择Button
                if( idx == itemsTrans.childCount )
                {
                    // After the wait, childCount has dropped by one: deleting the last of three
                    // (idx 2) selects index 1, and deleting the only entry gives idx -1.
                    idx = itemsTrans.childCount - 1;
                }

                // 若存在按钮
                if( idx >= 0 )
                {
                    itemsTrans.GetChild( idx ).GetComponent<ViewPointAnimButton>().SetSelect();
                }
                else
                {
                    // No entries remain, so the selection is cleared.
                    ViewPointAnimManager.Instance.animIdx = -1;
                }


                // Both requests start together; the server delete and the list save do not wait
                // for each other.
                StartCoroutine( DeleteAnimJson( animURL ) );
                StartCoroutine( SaveJsonToWeb() );
                yield break;
            }
        }

        IEnumerator SaveJsonToWeb()
        {
            // 组建 array
            JsonData jsonData = new JsonData();
            for( int i = 0; i < itemsTrans.childCount; i++ )
            {
                if( itemsTrans.GetChild( i ).CompareTag( "Finish" ) )
                {
                    continue;
                }
                // Only each animation's summary is saved here; the keys are not part of this
                // request.
                JsonData jd = itemsTrans.GetChild( i ).GetComponent<ViewPointAnimButton>().GetViewPointAnim().ToJson();
                jsonData.Add( jd );
            }
            string jsonString = jsonData.ToJson();
            Debug.Log( "jsonSting: " + jsonString );

            

            // 组建 param
            JsonData param = new JsonData();
            // The list is stored under the scene id with the name animlist; content is the array
            // serialized as a string.
            param["id"] = UserInfo.sceneID;
            param["name"] = "animlist";
            param["content"] = jsonString;

            WWWForm form = new WWWForm();
            form.AddField( "param", param.ToJson() );
            string url = GetURL( "SaveJson" );
            Debug.Log( ">>>>>>>>> Save json url: " + url );

            Dictionary<string, string> headers = form.headers;
            // Overrides the form's own content type to declare UTF-8.
            headers["Content-Type"] = "application/x-www-form-urlencoded; charset=UTF-8";

            WWW www = new WWW( url, form.data, headers );
            yield return www;

            if( www.error != null )
            {
                Debug.Log( "________视点动画系统：保存 animlist Json出错：________" + www.error );
                Debug.Log( "param: " + param.ToJson() );
            }
            else if( www.isDone )
            {
                JsonData jd = JsonMapper.ToObject( www.text );
                // A response without a boolean state makes this cast throw.
                bool successful = (bool)jd["state"];

                if( successful )
                {
                    Debug.Log( "________视点动画系统：保存 animlist Json成功" );
                    Debug.Log( "param: " + param.ToJson() );
                }
                else
                {
                    Debug.Log( "________视点动画系统：保存 animlist Json失败_________" + (string)jd["content"] );
                    Debug.Log( "JsonString: " + jsonString );
                    Debug.Log( "param: " + param.ToJson() );
                }
            }
        }

        IEnumerator LoadJsonFromWeb()
        {
            string url = GetURL( "LoadJson" );
            Debug.Log( ">>>>>>>>>> Load json url: " + url );

            WWW www = new WWW( url );
            yield return www;

            if( www.error != null )
            {
                Debug.Log( "________视点动画系统：载入 animlist Json出错：________" + www.error );
            }
            else if( www.isDone )
            {
                JsonData jd = JsonMapper.ToObject( www.text );
                bool successful = (bool)jd["state"];

                if( successful )
                {
                    Debug.Log( "________视点动画系统：载入 animlist Json成功" );
                    string jsonStr = jd["content"].ToString();
                    Debug.Log( "json: " + jsonStr );

                    // The buttons are rebuilt before LoadAnimKeysJson walks itemsTrans, so key
                    // requests go out for the new entries.
                    ParseJsonString( jsonStr );
                    StartCoroutine( LoadAnimKeysJson() );
                }
                else
                {
                    Debug.Log( "________视点动画系统：载入 animlist Json失败_________" + (string)jd["content"] );
                }
            }
        }

        IEnumerator DeleteAnimJson( string animURL )
        {
            // The animation's dir is appended to a path that ends with the scene id.
            string url = GetURL( "DelJson" ) + animURL;
            Debug.Log( ">>>>>>>>>> DelJson url: " + url );

            WWW www = new WWW( url );
            yield return www;

            if( www.error != null )
            {
                Debug.Log( "________视点动画系统：删除 anim Json出错：________" + www.error );
            }
            else if( www.isDone )
            {
                JsonData jd = JsonMapper.ToObject( www.text );
                bool successful = (bool)jd["state"];

                if( successful )
                {
                    Debug.Log( "________视点动画系统：删除 anim  Json成功" );
                    // 删除成功不做动作
                }
                else
                {
                    Debug.Log( "________视点动画系统：删除 anim  Json失败_________" + (string)jd["content"] );
                }
            }
        }

        void ParseJsonString( string jsonString )
        {
            // Empties itemsTrans so the list is rebuilt from the loaded array alone; this happens
            // before the array check, so a non-array response leaves the list empty.
            itemsTrans.DetachChildren();
            JsonData jd = JsonMapper.ToObject( jsonString );
            if( !jd.IsArray )
            {
                Debug.Log( "视点系统json不是数组! " );
                return;
            }
            for( int i = 0; i < jd.Count; i++ )
            {
                // Entries start with needLoad set, showing their stored count and time until the
                // keys arrive.
                ViewPointAnim vpAnim = new ViewPointAnim( jd[i] );

                GameObject obj = Instantiate( buttonPrefab );
                obj.transform.SetParent( itemsTrans );
                ViewPointAnimButton btn = obj.GetComponent<ViewPointAnimButton>();
                if( btn == null )
                {
                    btn = obj.AddComponent<ViewPointAnimButton>();
                }
                btn.SetViewPointAnim( vpAnim );
            }
        }

        IEnumerator LoadAnimKeysJson()
        {
            // Requests run one after another: each yield waits for the previous response, and a
            // failed one is logged and skipped.
            for( int i = 0; i < itemsTrans.childCount; i++ )
            {
                ViewPointAnim vpAnim = itemsTrans.GetChild( i ).GetComponent<ViewPointAnimButton>().GetViewPointAnim();
                string url = GetURL( "LoadKeysJson" ) + vpAnim.dir;
                Debug.Log( ">>>>>>> Load Keys Json url : " + url );

                WWW www = new WWW( url );
                yield return www;

                if( www.error != null )
                {
                    Debug.Log( "________视点动画系统：载入 key Json出错：________" + www.error );
                }
                else if( www.isDone )
                {
                    JsonData jd = JsonMapper.ToObject( www.text );
                    bool successful = (bool)jd["state"];

                    if( successful )
                    {
                        Debug.Log( "________视点动画系统：载入 keyJson成功" );
                        string jsonStr = jd["content"].ToString();
                        Debug.Log( "json: " + jsonStr );

                        ParseAnimKeysJsonString( jsonStr, vpAnim );
                    }
                    else
                    {
                        Debug.Log( "________视点动画系统：载入 key Json失败_________" + (string)jd["content"] );
                    }
                }
            }
        }

        void ParseAnimKeysJsonString( string jsonString, ViewPointAnim vpAnim )
        {
            JsonData jd = JsonMapper.ToObject( jsonString );
            if( !jd.IsArray )
            {
                Debug.Log( "视点动画系统json不是数组! " );
                return;
            }
            // Replaces any keys already present.
            vpAnim.keys.Clear();
            for( int i = 0; i < jd.Count; i++ )
            {
                Debug.Log( "Create ViewPoint " + i );
                Debug.Log( "vpJsonData: " + jd[i].ToString() );
                ViewPointKey key = new ViewPointKey( jd[i] );
                vpAnim.keys.Add( key );
            }

            // From here on, count and time are derived from keys.
            vpAnim.needLoad = false;
            vpAnim.needLoadImgs = true;
        }
        #endregion


        /////////////////////////////// URL ///////////////////////////////
        private string GetURL( string flag )
        {
            // An unknown flag returns an empty string.
            string url = string.Empty;

            switch( flag )
            {
                case "LoadKeysJson":
                    // The LoadKeysJson and DelJson paths end with a slash so the caller can append
                    // the animation's dir.
                    url = string.Format( "http://www.scene-store.example/rest/web/application/string/get/{0}/", UserInfo.sceneID );
                    break;
                case "LoadJson":
                    url = string.Format( "http://www.scene-store.example/rest/web/application/string/get/{0}/{1}", UserInfo.sceneID , "animlist" );
                    break;
                case "SaveJson":
                    url = "http://www.scene-store.example/rest/web/application/string/add";
                    break;
                case "DelJson":
                    url = string.Format( "http://www.scene-store.example/rest/web/application/string/remove/{0}/", UserInfo.sceneID );
                    break;
                default:
                    break;
            }
            return url;
        }
    }
}
