/*
 * Turns deploy mode on or off and shows or hides the catalog panel to match. FromJson reads
 * "enable", which defaults to true, and a list of item IDs. Execute either starts deploy and opens
 * the panel, or stops deploy and closes it. The panel object, its callbacks, the drag icon, a
 * SimpleHandle panel and the placement states are created on the first open only. Later opens just
 * reactivate the panel. Every open refills the panel from the bundle library JSON and keeps only
 * entries whose ID is in the item list. UnExecute does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class CmdDeploy : ObjectCommand
    {
        private bool isDeploy;
        /// <summary>
        /// Cleared and refilled by FromJson. When the list is empty, OpenDeplayPanel returns before
        /// it touches the panel.
        /// </summary>
        private List<string> items = new List<string>();

        public CmdDeploy()
        {
            
        }

        public override void Execute()
        {
            if(isDeploy)
            {
                DeployManager.Instance.StartDeploy();
                OpenDeplayPanel();
            }
            else
            {
                DeployManager.Instance.StopDeploy();
                CloseDeployPanel();
            }
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
            // A missing "enable" key means deploy is switched on.
            isDeploy = true;
			if(jsonData.ContainsKey("enable"))
			{
				isDeploy = bool.Parse(jsonData["enable"].ToString());
			}
            items.Clear();
			if(jsonData.ContainsKey("items"))
			{
				LitJson.JsonData cJsonData = jsonData["items"];
				// If "items" is not an array, the list stays empty because it was cleared above,
				// so the panel will not open.
				if(!cJsonData.IsArray)
				{
					Debug.Log("Error: items not a array");
					return;
				}
				
				for(int i = 0; i < cJsonData.Count; i++)
				{
					items.Add(cJsonData[i].ToString());
				}
			}
            
        }

        private void OpenDeplayPanel()
        {
			// Deploy has already been started by this point, so an empty list starts deploy but
			// shows no panel.
			if(items.Count == 0)
			{
				Debug.Log("items count is 0");
				return;
			}
            // An existing panel is only reactivated. The callbacks and states registered when it
            // was first created are kept.
            if(CatalogPanel.Instance != null)
            {
                CatalogPanel.Instance.gameObject.SetActive(true);
            }
            else
            {
			UnityEngine.GameObject cGameObj = new UnityEngine.GameObject("CatalogPanel");
			cGameObj.transform.parent = GUIManager.Instance.transform;

			cGameObj.AddComponent<CatalogPanel>();
			// CatalogPanel.Instance is read right after AddComponent, so the component has to set
			// Instance when it is added.
			CatalogPanel.Instance.HostUrl = BundleLibrary.Instance.HostUrl;
			CatalogPanel.Instance.ClickSpecies += CatalogClickCallback;
            CatalogPanel.Instance.SelectFamily += CatalgoFimalyChange;
            CatalogPanel.Instance.DeleteSpecies += CatalogDeleteCallback;
            cGameObj.AddComponent<DragIcon>();

			UnityEngine.GameObject cPanelRoot = BaseApp.Instance.GetGUIPanelRoot();
			GUIPanel cSimpleHandle = cPanelRoot.AddComponent<SimpleHandle>();
			cSimpleHandle.Depth = GUIPanel.TopDepth + 1;
			
            GUIManager.Instance.AddPanel(CatalogPanel.Instance);
			GUIManager.Instance.AddPanel(cSimpleHandle);
			GUIManager.Instance.RedrawAll();
			
            StateManager.Instance.RegisterState<DragPlacementState>();
            StateManager.Instance.RegisterState<MovePlacementState>();
            StateManager.Instance.RegisterState<BatchObjectState>();
            StateManager.Instance.RegisterState<SelectState>();
            }


            SetupCatalogPanelFromJson();
        }

        private void CloseDeployPanel()
        {
            if(CatalogPanel.Instance != null)
            {
                CatalogPanel.Instance.gameObject.SetActive(false);
                Selector.Instance.ClearSelection();
                GUIManager.Instance.RedrawAll();
            }
        }

        private void SetupCatalogPanelFromJson() 
        {
            string jsonString = BaseApp.Instance.bundleLibString;
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(jsonString);

            // The content is read only when the JSON has a "state" key. Otherwise the method
            // returns before Clear, so the panel keeps its previous entries.
            if (!jsonData.Inst_Object.ContainsKey("state"))
            {
				Debug.Log("json didnt contain state");
				return;
            }

            CatalogPanel.Instance.Clear();

            // The JSON is expected as a "content" array of titles, each with "children"
            // categories, each with "children" entries that carry a title, an id and an optional
            // "show".
            LitJson.JsonData titles = jsonData["content"];

			for (int i = 0; i < titles.Count; i++)
            {
                LitJson.JsonData title = titles[i];
                string tmpTit = title["title"].ToString();
                LitJson.JsonData cates = title["children"];
                
                Boolean isNewPage = false;
                for (int j = 0; j < cates.Count; j++)
                {
                    LitJson.JsonData cate = cates[j];
                    string tmpCat = cate["title"].ToString();
                    LitJson.JsonData specs = cate["children"];

                    for (int s = 0; s < specs.Count; s++)
                    {
                        LitJson.JsonData spec = specs[s];
                        string name = spec["title"].ToString();
                        string id = spec["id"].ToString();
                        //delpoy 有配置文件
                        if (!items.Contains(id))
                        {
                            continue;
                        }

                        // An entry with no "show" key is shown. Only an explicit false hides it.
                        if (spec.ContainsKey("show"))
                        {
                            bool result = bool.Parse(spec["show"].ToString());
                            //result为false就不显示
                            if (!result)
                                continue;
                        }
                        
                        CatalogPanel.Instance.AddObject(tmpTit, tmpCat, name, id, isNewPage);
                        isNewPage = false;
                    }
                }
            }
            
        }

        private void CatalgoFimalyChange(int familyIdx, string familyName) {
            DragIcon.Instance.ShowIcon(false);
        }

        /// <summary>
        /// Deleting an entry only writes a log message.
        /// </summary>
        private void CatalogDeleteCallback(ClassInfo clsInfo, BundleObj bundleObj)
        {
            Debug.Log("删除贴图....");
        }

        private void CatalogClickCallback(ClassInfo clsInfo, BundleObj bundleObj)
        {
            string currentFloorplanName = FloorPlan.current.ID;
            // Only the Shape, VideoProbe and Placement bundle types switch to the drag state, with
            // the clicked bundle. Every other type does nothing.
            switch (bundleObj.type)
            {
                case BundleType.Shape:
                case BundleType.VideoProbe:
                case BundleType.Placement:
                    StateManager.Instance.ChangeState("DragPlacementState", bundleObj);
                    break;
                default:
                    break;
            }
        }

    }
}
