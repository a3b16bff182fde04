/*
 * Searches scene objects by text and steps the camera through the matches. The F key opens the
 * search body. Finishing an edit trims the text and asks UserObjectManager for matches; if there
 * are none, it falls back to objects whose PropertyDict has the text as a key. All hits are
 * selected and the first is framed by the orbit camera. Prev and next then cycle through the hits
 * with wraparound and update the "n/total" label. Awake finds its children by fixed paths, so the
 * hierarchy must contain them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class SearchPanel : MonoBehaviour
    {
        GameObject bodyObj;
        GameObject resultObj;

        InputField textSearch;
        Text labelResult;

        int curIdx;
        List<BaseObject> results = new List<BaseObject>();

        public void Open()
        {
            bodyObj.SetActive(true);
        }

        public void SetPosition(Vector2 pos)
        {
            RectTransform rt = transform as RectTransform;
            rt.anchoredPosition = pos;
        }

        void Awake()
        {
            // FindChild returns null for a missing path, so a missing child makes Awake throw on
            // the member access that follows it.
            bodyObj = transform.FindChild("SearchPanel").gameObject;
            textSearch = bodyObj.transform.FindChild("txt_content").GetComponent<InputField>();
            textSearch.onEndEdit.AddListener(StartSearch);
            Button btnClose = bodyObj.transform.FindChild("btn_close").GetComponent<Button>();
            btnClose.onClick.AddListener(OnClose);

            resultObj = bodyObj.transform.FindChild("result").gameObject;
            if (resultObj != null)
            {
                labelResult = resultObj.transform.FindChild("img_count/lbl_count").GetComponent<Text>();
                Button btnPrev = resultObj.transform.FindChild("btn_prev").GetComponent<Button>();
                Button btnNext = resultObj.transform.FindChild("btn_next").GetComponent<Button>();
                btnPrev.onClick.AddListener(OnPrev);
                btnNext.onClick.AddListener(OnNext);
            }

            // On a 1920x1080 screen, this sets the anchored position to (1040, 980).
            SetPosition(new Vector2(Screen.width / 2f + 80, Screen.height - 100));
        }

        void Start()
        {
            ShowResult(false);
            OnClose();
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.F))
            {
                Open();
            }
        }

        void ShowResult(bool show)
        {
            if (show)
            {
                resultObj.SetActive(true);
                // Shows "0/0" when there are no hits and "1/N" right after a search.
                labelResult.text = string.Format("{0}/{1}", results.Count == 0 ? 0 : curIdx + 1, results.Count);
            }
            else
            {
                resultObj.SetActive(false);
            }
        }

        void LookAtTarget(BaseObject target)
        {
            if (OrbitCamera.Instance != null)
            {
                OrbitCamera.Instance.FitBestView(target.gameObject);
            }
        }

        void StartSearch(string content)
        {
            ShowResult(false);
            if (content != null)
            {
                content = content.Trim();
            }
            // Empty or whitespace-only input returns with the result row hidden and the previous
            // results list kept.
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            // The property-key fallback runs only when the user-object search found nothing. It
            // matches keys exactly, using whatever comparer PropertyDict has.
            results = UserObjectManager.Instance.FindObjects(content);
            if (results.Count == 0)
            {
                for (int i = 0; i < ObjectManager.Instance.objectList.Count; ++i)
                {
                    BaseObject obj = ObjectManager.Instance.objectList[i];
                    if (obj.PropertyDict.ContainsKey(content))
                    {
                        results.Add(obj);
                    }
                }
            }

            curIdx = 0;
            ShowResult(true);

            if (results.Count != 0)
            {
                if (Selector.Instance != null)
                {
                    List<GameObject> objs = new List<GameObject>();
                    for (int i = 0; i < results.Count; ++i)
                    {
                        objs.Add(results[i].gameObject);
                    }
                    // The current selection is replaced by all hits, not added to.
                    Selector.Instance.ClearSelection();
                    Selector.Instance.SelectList(objs);
                }
                LookAtTarget(results[curIdx]);
            }
        }

        void OnPrev()
        {
            if (results.Count == 0)
            {
                return;
            }
            // Wraps backwards. With 3 hits at index 0, the index becomes 2 and the label shows
            // "3/3".
            if (--curIdx < 0)
            {
                curIdx = results.Count - 1;
            }
            labelResult.text = string.Format("{0}/{1}", curIdx + 1, results.Count);
            LookAtTarget(results[curIdx]);
        }

        void OnNext()
        {
            if (results.Count == 0)
            {
                return;
            }

            // Moving past the last hit wraps to index 0, so the label goes from "N/N" to "1/N".
            if (++curIdx >= results.Count)
            {
                curIdx = 0;
            }
            labelResult.text = string.Format("{0}/{1}", curIdx + 1, results.Count);
            LookAtTarget(results[curIdx]);
        }

        void OnClose()
        {
            bodyObj.SetActive(false);
        }
    }
}
