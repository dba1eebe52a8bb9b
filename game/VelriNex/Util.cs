/*
 * Loads prefabs from Resources and instantiates them, keeping popups and windows to one live
 * object each through App.nowPopupObj and App.nowWindowObj. CreateSimplePop builds a popup from a
 * string-keyed row in App.simplePopup, taking the prefab type, image, texts and story unlock from
 * the row's columns. Images from persistentDataPath go through GetSprite, which caches one sprite
 * per file path and adds each loaded texture's pixel count to texAmountSize until ResetSprite
 * clears both. Most creators log and return null when a prefab is missing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using System.IO;
using UnityEngine.UI;
using LitJson;

namespace VelriNex
{
    public static class Util
    {
        /// <summary>
        /// Texture from the latest GetSprite file load; each load replaces this reference.
        /// </summary>
        public static Texture2D tex;

        public static Vector2 center = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Sum of width times height over textures loaded since the last ResetSprite; a 512x256
        /// image adds 131072, and reloading a cached file adds it again.
        /// </summary>
        public static double texAmountSize = 0;
        /// <summary>
        /// Keyed by the path relative to persistentDataPath, exactly as passed to GetSprite.
        /// </summary>
        static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public static GameObject CreateGameObject( string path, string name, Transform parent = null )
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if(prefab == null)
            {
                Debug.Log("Not Found Prefab :" + path);
                return prefab;
            }
            GameObject obj = GameObject.Instantiate(prefab);
            obj.name = name;
            if(parent != null)
            {
                obj.transform.SetParent(parent);
            }
            return obj;
        }

        public static GameObject CreatePopup( string path, string name, Transform parent = null, bool isOverWrite = false )
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if(prefab == null)
            {
                Debug.Log("Not Found Prefab :" + path);
                return prefab;
            }

            // With a popup open and no overwrite, nothing is created and null is returned, the
            // same result as a missing prefab. Destroy takes effect at the end of the frame, so
            // the old popup briefly coexists with the new one.
            if(App.nowPopupObj)
            {
                if(isOverWrite)
                {
                    GameObject.Destroy(App.nowPopupObj);
                }
                else{
                    return null;
                }
            }

            GameObject obj = GameObject.Instantiate(prefab);
            obj.name = name;
            if(parent != null)
            {
                obj.transform.parent = parent;
            }
            App.nowPopupObj = obj;
            return obj;
        }

        public static GameObject CreateStoryPopup(string text, Transform parent = null, int page = 1)
        {
            // Always replaces any open popup; the prefab must hold a descendant named Text, found
            // by a deep search.
            GameObject prefab = Resources.Load<GameObject>("Prefab/StoryPopup");
            if(App.nowPopupObj)
            {
                GameObject.Destroy(App.nowPopupObj);
            }
            GameObject obj = GameObject.Instantiate(prefab);
            obj.name = "StoryPopup";
            if(parent != null)
            {
                obj.transform.parent = parent;
            }
            App.nowPopupObj = obj;
            Text t = GameObjectExtensions.FindDeep(obj, "Text" ).GetComponent<Text>();
            t.text = text;

            return obj;
        }

        /// <summary>
        /// Each row of App.simplePopup is read by column: 1 image path, 2 title or body text, 3
        /// description, 4 prefab type, 5 story ID.
        /// </summary>
        public static GameObject CreateSimplePop(string key)
        {
            int type = 0;

            if(App.simplePopup == null)
            {
                return null;
            }

            if(!App.simplePopup.ContainsKey(key))
            {
                Debug.Log("Not Found Key: "+key);
                return null;
            }
            // An unparsable type leaves 0, which selects Prefab/SimplePopup_0 and matches none of
            // the text branches below.
            int.TryParse(App.simplePopup[key][4],out type);

            string path = "Prefab/SimplePopup_"+type;
            string name = "SimplePopup";
            GameObject prefab = Resources.Load<GameObject>(path);
            if(prefab == null)
            {
                Debug.Log("Not Found Prefab :" + path);
                return prefab;
            }
    
            // Once the prefab loads, any open popup is replaced; there is no overwrite flag here.
            if (App.nowPopupObj)
            {
                GameObject.Destroy(App.nowPopupObj);
            }

            GameObject obj = GameObject.Instantiate(prefab);
            obj.name = name;

            App.nowPopupObj = obj;

            
            // The prefab needs an AnimRoot, Canvas, Image chain; FindChild looks only at direct
            // children.
            Transform pivot = obj.transform.FindChild("AnimRoot");
            
            RectTransform canvas =  pivot.transform.FindChild("Canvas").GetComponent<RectTransform>();
            
            Image image = canvas.transform.FindChild("Image").GetComponent<Image>();
            
            Text text;

            string s = App.simplePopup[key][1];
            
            // A path containing "Util_Download" names a downloaded file. The marker is stripped,
            // and the rest is loaded again from persistentDataPath, replacing the cached sprite.
            if(s.IndexOf("Util_Download") >= 0){
                image.sprite = Util.GetSprite(s.Replace("Util_Download",string.Empty),Util.center,true);
            }else{
                Debug.Log("simplepopup imagepath:"+s);
                image.sprite = Resources.Load<Sprite>(s);
            }

            // Images under 400 high keep their size; taller ones scale to height 400 with aspect
            // kept, e.g. 600x800 becomes 300x400. Sprites from GetSprite use 1 pixel per unit, so
            // their bounds equal pixels.
            if(image.sprite != null)
            {
                if(image.sprite.bounds.size.y < 400)
                {
                    image.rectTransform.sizeDelta = new Vector2(image.sprite.bounds.size.x, image.sprite.bounds.size.y); 
                }
                else
                {
                    float ry = 400 / image.sprite.bounds.size.y;
                    image.rectTransform.sizeDelta = new Vector2(image.sprite.bounds.size.x * ry, 400); 
                }
            }

            // Type 1 fills a single Text; 2 and 7 fill Name and Desc; 8 fills Name only; other
            // types show only the image.
            if(type == 1)
            {
                text = canvas.transform.FindChild("Text").GetComponent<Text>();
                text.text = App.Rep(App.simplePopup[key][2]);
            }else if(type == 2 || type == 7)
            {
                text = canvas.transform.FindChild("Name").GetComponent<Text>();
                Text descText = canvas.transform.FindChild("Desc").GetComponent<Text>();
                text.text = App.Rep(App.simplePopup[key][2]);
                descText.text = App.Rep(App.simplePopup[key][3]);
            }else if(type == 8)
            {
                text = canvas.transform.FindChild("Name").GetComponent<Text>();
                text.text = App.Rep(App.simplePopup[key][2]);
            }else if(type == 3)
            {
                // Story IDs are 1-based: ID 3 marks index 2 as seen and flags its story
                // annotation. An ID of 0 or an unparsable column unlocks nothing.
                int sid = 0;
                int.TryParse(App.simplePopup[key][5],out sid);
                if(sid > 0){
                    App.selectStoryID = sid;
                    Debug.Log("ストーリーID:" + sid + "が解放されました"); 
                    App.cntLookedStory[sid - 1] = 1;
                    App.isAnnotation[(int)ANNOTATION_COLUMN.STORY][sid - 1] = true;
                }
            }
            return obj;
        }

        public static GameObject CreateWindow(string path, string name, Transform parent = null, bool isOverWrite = false)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if(prefab == null)
            {
                Debug.Log("Not Found Prefab :" + path);
                return prefab;
            }

            // Same rules as CreatePopup, but windows use their own slot, so one window and one
            // popup can be open together.
            if(App.nowWindowObj)
            {
                if(isOverWrite)
                {
                    GameObject.Destroy(App.nowWindowObj);
                }
                else{
                    return null;
                }
            }

            GameObject obj = GameObject.Instantiate(prefab);
            obj.name = name;
            if(parent != null)
            {
                obj.transform.parent = parent;
            }
            App.nowWindowObj = obj;
            return obj;
        }

        public static void ResetSprite()
        {
            // Cached sprites are dropped and the counter zeroed; later GetSprite calls reload from
            // disk.
            sprites.Clear();
            texAmountSize = 0;
        }
        public static Sprite GetSprite(string file, Vector2 pivot, bool isOverWrite = false)
        {
            string id = file;
            // Overwrite skips the cache lookup and reloads from disk even when the key is cached.
            if(!isOverWrite){
                if (sprites.ContainsKey(id))
                {
                    return sprites[id];
                }
            }
            string path = UnityEngine.Application.persistentDataPath + "/" + file;
            // A missing file returns null and leaves any cached entry for this key untouched.
            if (!File.Exists(path))
            {
                return null;
            }
            // The 16x16 size is only a starting size; LoadImage resizes the texture to the decoded
            // image.
            tex = new Texture2D(16,16,TextureFormat.ARGB32,false);
            tex.LoadImage(File.ReadAllBytes(path));
            tex.filterMode = FilterMode.Trilinear;

            // On reload the cached entry is replaced in place; only a first load sets the sprite's
            // name.
            if (sprites.ContainsKey(id))
            {
                sprites[id] = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot, 1);
            }
            else{
                sprites.Add(id,  Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot, 1));
                sprites[id].name = file;
            }
            
            texAmountSize += (tex.width * tex.height);
            return sprites[id];
        }
    }
}
