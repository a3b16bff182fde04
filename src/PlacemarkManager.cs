/*
 * Keeps the set of placemarks and, each frame, works out which one the mouse is over. Start parses
 * seven JSON templates from Resources into PlacemarkTemplate and finds the Billboards object.
 * PlacemarkDict and PlacemarkList hold the same placemarks, one by key and one in hit-test order,
 * and DestroyPlacemar removes a placemark from both. Update raycasts the UI at the mouse, tests
 * placemarks from highest sort value down, fires enter and leave events when the hovered id
 * changes, and hands the hit placemark's host to Selector and PickManager. setPropertyByPath
 * writes a value into a JsonData tree along a slash-separated path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using LitJson;

namespace Dranonor
{
    public class PlacemarkManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so other components can read it only after this object has awoken; a
        /// second instance would replace it.
        /// </summary>
        public static PlacemarkManager Instance { get; private set; }

        public Dictionary<string, JsonData> PlacemarkTemplate = new Dictionary<string, JsonData>();
        /// <summary>
        /// Must stay in step with PlacemarkList, because Update iterates the list while
        /// DestroyPlacemar removes by key from both.
        /// </summary>
        public Dictionary<string, Placemark> PlacemarkDict = new Dictionary<string, Placemark>();
        public List<Placemark> PlacemarkList = new List<Placemark>();

        /// <summary>
        /// Id of the placemark that last got an enter event; empty means nothing is hovered, so no
        /// leave event is owed.
        /// </summary>
        string lastPickPlacemarkName = string.Empty;
        string PickPlacemarkName = string.Empty;
        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Reused hit buffer, cleared before every raycast so hits from the previous frame do not
        /// leak into this one.
        /// </summary>
        private List<RaycastResult> results = new List<RaycastResult>();
        // Use this for initialization
        void Start()
        {
            // Each key equals its resource file name under uGUI/Placemark, so a template is looked
            // up by the same name as its file.
            PlacemarkTemplate.Add("默认模版", LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("uGUI/Placemark/默认模版").text));
            PlacemarkTemplate.Add("默认模版2", LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("uGUI/Placemark/默认模版2").text));
            PlacemarkTemplate.Add("默认模版3", LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("uGUI/Placemark/默认模版3").text));
            PlacemarkTemplate.Add("默认模版4", LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("uGUI/Placemark/默认模版4").text));
            PlacemarkTemplate.Add("默认模版_menu1", LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("uGUI/Placemark/默认模版_menu1").text));
            PlacemarkTemplate.Add("template_icon", LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("uGUI/Placemark/template_icon").text));
            PlacemarkTemplate.Add("template_text", LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("uGUI/Placemark/template_text").text));
            Billboards = GameObject.Find("Billboards");
        }

        GameObject Billboards;
        public void ClearAll()
        {
            // Keys are copied first because DestroyPlacemar removes entries from PlacemarkDict,
            // and changing a dictionary while enumerating its Keys throws.
            List<string> keys = new List<string>(this.PlacemarkDict.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                this.DestroyPlacemar(keys[i]);
            }
        }

        /// <summary>
        /// Unknown keys are ignored; the key is removed last, so the two dictionary lookups that
        /// destroy the mark object and the component still find it.
        /// </summary>
        public void DestroyPlacemar(string key)
        {
            if (this.PlacemarkDict.ContainsKey(key))
            {
                Placemark placemark = this.PlacemarkDict[key];
                PlacemarkList.Remove(placemark);
                Destroy(this.PlacemarkDict[key].GetMarkObject());
                Destroy(this.PlacemarkDict[key]);
                this.PlacemarkDict.Remove(key);
            }
        }

        /// <summary>
        /// Creates empty nodes for missing middle segments and assigns input at the last one; for
        /// example, path "a\b\c" on an empty object gives {"a":{"b":{"c":input}}}, and an existing
        /// "c" is overwritten.
        /// </summary>
        public void setPropertyByPath(JsonData obj, string path, JsonData input)
        {
            // Backslashes count as separators, so "a\b" and "a/b" address the same node.
            path = path.Replace("\\", "/");
            string[] paths = path.Split('/');
            object curObj = obj;
            for (int i = 0; i < paths.Length; i++)
            {
                System.Type objType = curObj.GetType();
                if (objType == typeof(JsonData))
                {
                    JsonData jsonObj = (JsonData)(curObj);
                    if (jsonObj.ContainsKey(paths[i]))
                    {
                        if (i == paths.Length - 1)
                        {
                            jsonObj[paths[i]] = input;
                            break;
                        }
                        else
                        {
                            curObj = jsonObj[paths[i]];
                        }
                    }
                    else
                    {
                        if (i == paths.Length - 1)
                        {
                            jsonObj[paths[i]] = input;
                            break;
                        }
                        else
                        {
                            jsonObj[paths[i]] = new JsonData();
                            curObj = jsonObj[paths[i]];
                        }
                    }
                }
            }
        }

        void Update()
        {
            // All placemarks are checked against this one hit list, so a single raycast serves the
            // whole frame.
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = Input.mousePosition;
            results.Clear();
            EventSystem.current.RaycastAll(data, results);

            // Descending by GetSort. Because the loop stops at the first hit, the placemark with
            // the highest sort value wins where placemarks overlap.
            PlacemarkList.Sort((Placemark left, Placemark right) =>
            {
                if (left.GetSort() < right.GetSort()) { return 1; }
                else if (left.GetSort() == right.GetSort()) { return 0; }
                else { return -1; }
            }
           );

            for (int i = 0; i < PlacemarkList.Count; i++)
            {
                Placemark item = PlacemarkList[i];
                bool isSelect = item.isPointOver(results);
                if (isSelect)
                {
                    // 获取挂点对象
                    Placement pMent = item.GetHost();
                    if (pMent != null)
                    {
                        // Only a placemark that has a host sets the proxies; a hit without a host
                        // still stops the loop and leaves them as they were.
                        Selector.Instance.PickedGuiProxy = pMent.gameObject;
                        PickManager.Instance.PickedGuiProxy = pMent.gameObject;

                        PickPlacemarkName = item.PlacemarkId;
                        // Events fire only when the hovered id changes. Moving from A to B fires
                        // leave on A, if A is still in the list, and then enter on B. Staying on A
                        // fires nothing.
                        if (lastPickPlacemarkName != PickPlacemarkName)
                        {
                            if (lastPickPlacemarkName != string.Empty)
                            {
                                Placemark lastItem = PlacemarkList.Find(p => p.PlacemarkId == lastPickPlacemarkName);
                                if (lastItem != null)
                                {
                                    EventManager.Instance.FireEvent(lastItem, EventType.OnMouseLeavePlacemark, new EventPlacemarkOnMouseLeave(lastItem));
                                }
                            }
                            lastPickPlacemarkName = PickPlacemarkName;
                            EventManager.Instance.FireEvent(item, EventType.OnMouseEnterPlacemark, new EventPlacemarkOnMouseEnter(item));
                        }
                    }

                    // The tooltip text is replaced only when the placemark has a description, and
                    // this happens whether or not it has a host.
                    if(item.ExternalDes != string.Empty)
                    {
                        TooltipPanel.Instance.PlacemarkDescription = item.ExternalDes;
                    }                    
                    // Placemarks after the hit are not tested this frame, so the proxies and
                    // tooltip keep the values just set.
                    break;
                }
                else if ( lastPickPlacemarkName != string.Empty && lastPickPlacemarkName == item.PlacemarkId)
                {
                    // The hovered placemark is no longer under the pointer, so it gets its leave
                    // event and the hovered id is cleared.
                    lastPickPlacemarkName = string.Empty;
                    EventManager.Instance.FireEvent(item, EventType.OnMouseLeavePlacemark, new EventPlacemarkOnMouseLeave(item));
                }

                // Every placemark tested before the hit, or every one when nothing is hit, resets
                // the proxies and clears the tooltip if it has a description. If the list is
                // empty, nothing is reset.
                if (item.ExternalDes != string.Empty)
                {
                    TooltipPanel.Instance.PlacemarkDescription = string.Empty;
                }
                Selector.Instance.PickedGuiProxy = null;
                PickManager.Instance.PickedGuiProxy = null;
            }
        }
    }

}
