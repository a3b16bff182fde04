/*
 * 动态加载模型类 
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Dranonor
{
    public class BundleObj
    {
        /// <summary>
        /// Both events share CallbackDelegate; OnCallback and OnTextureChange raise them only when
        /// a handler is attached.
        /// </summary>
        public event CallbackDelegate CallbackEvent;
        public event CallbackDelegate TextureChangeEvent;

        public string clsId;
        public string id=string.Empty;
        public string title=string.Empty;
        public string titleKey=string.Empty;
        public string prefabName=string.Empty;
        public string jsonString=string.Empty;
        public Vector3 size = Vector3.zero;
        public Vector3 center = Vector3.zero;
        public string version=string.Empty;
        public Color color=Color.white;
        public List<BaseObject> CallBackObjs = new List<BaseObject>();

        /// <summary>
        /// bundle模型对象
        /// </summary>
        public GameObject prefab = null;
        /// <summary>
        /// bundle贴图
        /// </summary>
        public Texture2D texture = null;
        /// <summary>
        /// bundle贴材质
        /// </summary>
        public Material material = null;
        /// <summary>
        /// bundle图标
        /// </summary>
        public Texture2D icon = null;
        /// <summary>
        /// 是否请求
        /// </summary>
        public bool request = false;
        /// <summary>
        /// 是否准备完毕
        /// </summary>
        public bool ready = false;
        /// <summary>
        /// 类型,0物体1符号2特效3模型
        /// </summary>
        public int contentType=0;
        /// <summary>
        /// 类型
        /// </summary>
        public BundleType type ;
        /// <summary>
        /// 类型2
        /// </summary>
        public int type2;
        /// <summary>
        /// 脚本
        /// </summary>
        public string script;
        // 挂载高度
        public float above = 0;
        /// <summary>
        /// 是否需要合并
        /// </summary>
        public bool needBatch;
        /// <summary>
        /// AssetBundle对象
        /// </summary>
        public AssetBundle assetBundle;



        public void OnCallback(BundleState state, float prog, string msg)
        {
            if (CallbackEvent != null)
                CallbackEvent(state, prog, msg);
        }

        public void OnTextureChange(BundleState state, float prog, string msg)
        {
            if (TextureChangeEvent != null)
                TextureChangeEvent(state, prog, msg);
        }

        #region 资源列表管理
        /// <summary>
        /// Name-to-value maps filled by CreateMD5FormText and read through GetTextureMD5 and
        /// GetMaterialMD5.
        /// </summary>
        protected Dictionary<string, string> tex2md5 = new Dictionary<string, string>();
        protected Dictionary<string, string> mat2md5 = new Dictionary<string, string>();


        /// <summary>
        /// 清空字典
        /// </summary>
        public void ClearDictionary()
        {
            tex2md5.Clear();
            mat2md5.Clear();
        }
        /// <summary>
        /// 读取文件数据
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool CreateMD5FormText(string text)
        {
            // Only the texture map is cleared; material entries from earlier calls remain, and
            // since existing keys are never replaced, the first value seen for a material name
            // stays until ClearDictionary.
            tex2md5.Clear();
            // Each row holds a kind in column 0, a name in column 1 and a value in column 2; len
            // is the number of rows StringSplit filled.
            int len = StringSplit(text);
            for (int i = 0; i < len; i++)
            {
                if (resList[i,0]=="mat")
                {//材质信息
                    if (!mat2md5.ContainsKey(resList[i,1]))
                    {
                        // A material row without a value maps the name to itself, so "mat,floor"
                        // stores floor under floor.
                        if (string.IsNullOrEmpty(resList[i,2]))
                        {
                            mat2md5.Add(resList[i,1], resList[i,1]);
                        }
                        else
                        {
                            mat2md5.Add(resList[i,1], resList[i,2]);
                        }
                    }
                }
                else if (resList[i,0]=="tex")
                {//贴图信息
                    if (!tex2md5.ContainsKey(resList[i,1]))
                    {
                        tex2md5.Add(resList[i,1], resList[i,2]);
                    }
                }
                else
                {
                    if (!tex2md5.ContainsKey(resList[i,1]))
                    {
                        tex2md5.Add(resList[i,1], resList[i,2]);
                    }
                }
            }
            return true;
        }

        public string GetTextureMD5(string texName)
        {
            if (tex2md5.ContainsKey(texName))
            {
                return tex2md5[texName];
            }
            // Null when the name was not listed, so callers need a null check.
            return null;
        }

        public string GetMaterialMD5(string matName)
        {
            if (mat2md5.ContainsKey(matName))
            {
                return mat2md5[matName];
            }
            return null;
        }

        #endregion

        #region 从文本中生成列表
        /// <summary>
        /// A fixed 2048 by 4 grid reused across calls; StringSplit writes only the cells it fills.
        /// </summary>
        private string[,] resList = new string[2048, 4];
        /// <summary>
        /// Splits on commas and line breaks: each field is trimmed and put in the next column,
        /// empty fields take no column, and a newline starts a new row. The last character also
        /// ends a field and belongs to it unless it is a separator. Example:
        /// "tex,wall,abc\nmat,floor," fills row 0 with tex, wall, abc and row 1 with mat, floor,
        /// and returns 2; with \r\n line ends the \n yields an empty field, so no column is wasted.
        /// </summary>
        private int StringSplit(string str)
        {
            int row = 0;
            int col = 0;
            int startIndex = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (i == str.Length - 1
                    || str[i] == ','
                    || (str[i] == ',' && str[i + 1] == ' ')
                    || str[i] == '\r'
                    || str[i] == '\n'
                    )
                {
                    // A row past 2048 or a fifth field in a row throws IndexOutOfRangeException,
                    // which is logged with the bundle id, and scanning goes on with the next
                    // field.
                    try
                    {
                        int length = (i == str.Length - 1 && str[i] != ',' && str[i] != '\r' && str[i] != '\n') ? i + 1 - startIndex : i - startIndex;
                        if (length > 0)
                        {
                            resList[row,col++] = str.Substring(startIndex, length).Trim();
                        }
                    }
                    catch (Exception)
                    {
                        Debug.Log("bundle string spllit errer : id : " + id);
                    }
                    startIndex = i + 1;
                    // A row ends at each newline, or at the end of the text if it holds any field,
                    // so a trailing newline adds no empty row.
                    if (str[i] == '\n' || (i == str.Length - 1 && col > 0))
                    {
                        col = 0;
                        row++;
                    }
                }
            }
            return row;
        }
        #endregion

        public delegate void CallbackDelegate(BundleState state, float prog, string msg);

    }

}
