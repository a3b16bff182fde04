/*
 * Holds one product category as three level names plus a full id, with display indices the UI can
 * set. A small header record holds a title, tips text and a GUI style for an expanded group in the
 * category library.
 */
using UnityEngine;
using Dranonor;
/**
 * 产品类目
 * 
*/
namespace Dranonor {
    public class ClassInfo
    {
        public string family; //产品一级类目
        public string genus; //产品二级类目
        public string species; //产品三级类目
        public string id; //类目的全id
        public int speciesOffset = 0;	// 由于读取分类文件的时候会多读三级类目，采用此值进行一个修正。

        // 显示用的index
        protected int familyIdx;
        public int FamilyIndex {
            get {
                return familyIdx;
            }
            set {
                familyIdx = value;
            }
        }

        protected int genusIdx;
        public int GenusyIndex {
            get {
                return genusIdx;
            }
            set {
                genusIdx = value;
            }
        }

        protected int speciesIdx;
        public int SpeciesIndex {
            get {
                return speciesIdx;
            }
            set {
                speciesIdx = value;
            }
        }

        /// <summary>
        /// Only the names and id are set here; the three display indices and speciesOffset stay 0
        /// until assigned.
        /// </summary>
        public ClassInfo(string family, string genus, string species, string id)
        {
            this.family = family;
            this.genus = genus;
            this.species = species;
            this.id = id;
        }
    }


    /**
 * 分类库展开的头部
*/
    class UIFamilyHead
    {
        public string familyName;
        public string familyTips;
        public GUIStyle headStyle;//风格
        /// <summary>
        /// The header starts with empty tips and a default GUIStyle that callers can restyle.
        /// </summary>
        public UIFamilyHead(string title)
        {
            this.familyName = title;
            this.familyTips = string.Empty;
            this.headStyle = new GUIStyle();//风格

        }
    }
}
