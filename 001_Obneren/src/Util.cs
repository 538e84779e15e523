/*
 * Static helpers that turn config-style text into collections and Unity values, plus small UI,
 * time and random-pick utilities. Most parsers split first on '|' into groups and then on ',' into
 * fields. The int and float array parsers use TryParse, so a bad field becomes 0. The float list,
 * strict int list, Vector2 and Color parsers use Parse or Convert and throw instead. The weighted
 * pickers build on the int-array parser, and the Vector3 and first-element helpers build on the
 * float-array parser. The gray material is loaded on first use and shared by later GrayImg calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static class Util
    {
        /// <summary>
        /// Separator table shared by the parsers. Index 0 ',' splits fields within a group and
        /// index 1 '|' splits groups. Indices 3 and 4, '(' and ')', are stripped by the Vector2 and
        /// Color parsers. The other entries are not read by the methods here.
        /// </summary>
        public static char[] splitStrs = { ',', '|', '&', '(', ')', '.', '/' };

        /// <summary>
        /// Reads "key,value|key,value" into a dictionary, so "1,a|2,b" gives {1:"a", 2:"b"}. A key
        /// that fails to parse becomes 0. A group without a comma throws when strs[1] is read, and
        /// a repeated key throws from Dictionary.Add.
        /// </summary>
        public static Dictionary<int, string> ParseStringToIntStringDictionary(string str)
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            // Null and empty both yield an empty dictionary, so "" is not split into one empty
            // group.
            if (str == "" || str == null) {
                return dic;
            }
            string[] originalstrs = str.Split(splitStrs[1]);
            int k;
            for (int i = 0; i < originalstrs.Length; i++)
            {
                string[] strs = originalstrs[i].Split(splitStrs[0]);
                int.TryParse(strs[0], out k);
                dic.Add(k, strs[1]);
            }
            return dic;
        }

        /// <summary>
        /// Same "key,value|..." layout with both sides parsed as int, so "3,10|4,20" gives {3:10,
        /// 4:20}. An unparsable key or value becomes 0, so two bad keys collide on 0 and Add
        /// throws.
        /// </summary>
        public static Dictionary<int, int> ParseStringToIntIntDictionary(string str)
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();
            if (str == "" || str == null) {
                return dic;
            }
            string[] originalstrs = str.Split(splitStrs[1]);
            for (int i = 0; i < originalstrs.Length; i++)
            {
                string[] strs = originalstrs[i].Split(splitStrs[0]);
                int k;
                int.TryParse(strs[0], out k);
                int v = 0;
                int.TryParse(strs[1], out v);
                dic.Add(k, v);
            }
            return dic;
        }

        /// <summary>
        /// Builds a jagged list with one inner list per '|' group and one float per ',' field, so
        /// "1,2|3" gives [[1,2],[3]]. Fields that fail to parse are stored as 0 rather than
        /// skipped, so each inner list keeps the field count of its group.
        /// </summary>
        public static List<List<float>> ParseStringToFloatArray(string str)
        {
            List<List<float>> list = new List<List<float>>();
			if (str == "" || str == null)
            {
                return list;
            }
            string[] originalstrs = str.Split(splitStrs[1]);
            for (int i = 0; i < originalstrs.Length; i++)
            {
                // The inner list is added before it is filled so that list[i] indexes the group
                // just created.
                list.Add(new List<float>());
                string[] strs = originalstrs[i].Split(splitStrs[0]);
                for (int j = 0; j < strs.Length; j++)
                {
                    float f;
                    float.TryParse(strs[j], out f);
                    list[i].Add(f);
                }
            }
            return list;
        }

        /// <summary>
        /// 转化为 Vector3的链表
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static List<Vector3> ParseStringToVector3List(string str) {
            // Each '|' group must hold at least three fields, read as x, y, z, so "1,2,3|4,5,6"
            // gives two vectors. Extra fields are ignored, and a shorter group throws on indexing.
            List<List<float>> temp = ParseStringToFloatArray(str);
            List<Vector3> list = new List<Vector3>();
            foreach (var l in temp) {
                list.Add(new Vector3(l[0], l[1], l[2]));
            }
            return list;
        }

        /// <summary>
        /// 转化为Vector3格式，用于位置
        /// </summary>
        public static Vector3 ParseStringToVector3(string str)
        {
            // Expects the components in separate groups, "x|y|z", and takes the first field of
            // each, so "1|2|3" gives (1,2,3). The comma form "1,2,3" is a single group, so temp[1]
            // is out of range.
            var temp = ParseStringToFloatArray(str);
            Vector3 w = new Vector3(temp[0][0], temp[1][0], temp[2][0]);
            return w;
        }

        public static Dictionary<int, Vector3> ParseStringToVector3Dict(string str) {
            var temp = ParseStringToFloatArray(str);
            Dictionary<int, Vector3> dict = new Dictionary<int, Vector3>();
            foreach (var l in temp)
            {
                // Each group is "id,x,y,z". The first float is truncated to the int key, so
                // "7,1,2,3" maps 7 to (1,2,3) and an id of 7.9 also keys 7. Repeated keys throw
                // from Add.
                dict.Add((int)l[0], new Vector3(l[1], l[2], l[3]));
            }
            return dict;
        }

        /// <summary>
        /// Collects the first field of every group, so "1,2|3,4" gives [1,3]. A null or empty
        /// string gives an empty list because the float parser returns no groups for it.
        /// </summary>
        public static List<float> Parse1stFloatArray(string str)
        {
            List<float> list = new List<float>();
            var tmpList = ParseStringToFloatArray(str);
            foreach (var l in tmpList)
            {
                list.Add(l[0]);
            }
            return list;
        }

        /// <summary>
        /// Int counterpart of Parse1stFloatArray. The int parser has no empty check, so "" yields
        /// [0] from its single empty group and null throws.
        /// </summary>
        public static List<int> Parse1stIntArray(string str) {
            List<int> list = new List<int>();

            var tmpList = ParseStringToIntArray(str);
            foreach (var l in tmpList)
            {
                list.Add(l[0]);
            }
            return list;
        }

        /// <summary>
        /// 转化
        /// </summary>
        public static List<int> ParseIntArray(string str)
        {
            // Returns a copy of the first group only, so "1,2|3" gives [1,2].
            return new List<int>(ParseStringToIntArray(str)[0]);
        }

        /// <summary>
        /// 转化
        /// </summary>
        public static List<float> ParseFloatArray(string str) {
            // Returns only the first group. The float parser returns no groups for "" or null, so
            // indexing [0] throws on that input.
            return new List<float>(ParseStringToFloatArray(str)[0]);
        }

        /// <summary>
        /// Same two-level split as the float version, but into ints and with no null or empty
        /// guard, so "" gives [[0]]. Unparsable fields become 0 and stay in place, which keeps
        /// positional fields such as the weight column lined up.
        /// </summary>
        public static List<List<int>> ParseStringToIntArray(string str)
        {
            List<List<int>> list = new List<List<int>>();
            string[] originalstrs = str.Split(splitStrs[1]);
            for (int i = 0; i < originalstrs.Length; i++)
            {
                list.Add(new List<int>());
                string[] strs = originalstrs[i].Split(splitStrs[0]);
                for (int j = 0; j < strs.Length; j++)
                {
                    int k;
                    int.TryParse(strs[j], out k);
                    list[i].Add(k);
                }
            }
            return list;
        }

        /// <summary>
        /// Like ParseStringToIntArray, but the caller picks the group separator while fields still
        /// split on ','. For example, "1,2;3" with ';' gives [[1,2],[3]].
        /// </summary>
        public static List<List<int>> ParseStringToIntLists(string str, char split) {
            var list = new List<List<int>>();
            string[] originalstrs = str.Split(split);
            for (int i = 0; i < originalstrs.Length; i++)
            {
                list.Add(new List<int>());
                string[] strs = originalstrs[i].Split(splitStrs[0]);
                for (int j = 0; j < strs.Length; j++)
                {
                    int k;
                    int.TryParse(strs[j], out k);
                    list[i].Add(k);
                }
            }
            return list;
        }

        /// <summary>
        /// 字符串转化为二维string数组
        /// </summary>
        public static List<List<string>> ParseStringToStringArray(string str) {
            // Keeps fields as raw strings with no trimming or conversion, so "a,b|c" gives
            // [["a","b"],["c"]]. An empty string gives one group holding one empty string.
            List<List<string>> list = new List<List<string>>();
            string[] originalstrs = str.Split(splitStrs[1]);
            for (int i = 0; i < originalstrs.Length; i++)
            {
                list.Add(new List<string>());
                string[] strs = originalstrs[i].Split(splitStrs[0]);
                for (int j = 0; j < strs.Length; j++)
                {
                    list[i].Add(strs[j]);
                }
            }
            return list;
        }

        /// <summary>
        /// 二维数组根据概率转换为一维数组，字段格式有一定要求：组|组|组，每组的第三个参数为概率
        /// </summary>
        /// <param name="str">数组</param>
        /// <returns></returns>
        public static List<int> ParseListsToIntList(string str) {
            // Picks one group with probability proportional to its third field. For
            // "10,1,30|20,2,70" the total is 100. A draw of 45 is not under 30, so it drops to 15,
            // which is under 70, and a copy of the second group is returned.
            List<List<int>> originList = ParseStringToIntArray(str);
            int v = 0;
            foreach (var l in originList)
            {
                v += l[2];
            }
            // Integer Random.Range excludes the upper bound, so the draw lies in 0..v-1 and lands
            // in some group when all weights are non-negative and their sum is positive. When v is
            // 0 the draw is 0, no group matches, and the first group is returned.
            int random = UnityEngine.Random.Range(0, v);
            int result = 0;
            for (int i = 0; i < originList.Count; i++) {
                // Subtracting each skipped weight turns the draw into an offset within the
                // remaining groups. This walks the cumulative sums without building them.
                if (random < originList[i][2])
                {
                    result = i;
                    break;
                }
                else
                {
                    random -= originList[i][2];
                }
            }
            return new List<int>(originList[result]);
        }

        /// <summary>
        /// Same weighted pick, but the weight is the second field and the chosen group's position
        /// is also returned through index. For "5,60|6,40" a draw of 70 passes 60, leaves 10 under
        /// 40, and gives index 1 and [6,40].
        /// </summary>
        public static List<int> ParseListsToIntList(string str,out int index)
        {
            List<List<int>> originList = ParseStringToIntArray(str);
            int v = 0;
            foreach (var l in originList)
            {
                v += l[1];
            }
            int random = UnityEngine.Random.Range(0, v);
            // The out parameter needs a value on every path, including when no group matches, so
            // it is set before the loop.
            index = 0;
            for (int i = 0; i < originList.Count; i++)
            {
                if (random < originList[i][1])
                {
                    index = i;
                    break;
                }
                else
                {
                    random -= originList[i][1];
                }
            }
            return new List<int>(originList[index]);
        }

        /// <summary>
        /// 转化
        /// </summary>
        /// <returns></returns>
        public static List<string> ParseStringToStringList(string str)
        {
            // Splits on ',' only, giving one entry per field with empty fields included, so "a,,b"
            // gives ["a","","b"].
            List<string> list = new List<string>();
            string[] originalstrs = str.Split(splitStrs[0]);
            for (int i = 0; i < originalstrs.Length; i++)
            {
                list.Add(originalstrs[i]);
            }
            return list;
        }
        /// <summary>
        /// Same as the ',' version, with the separator supplied by the caller.
        /// </summary>
        public static List<string> ParseStringToStringList(string str,char split)
        {
            List<string> list = new List<string>();
            string[] originalstrs = str.Split(split);
            for (int i = 0; i < originalstrs.Length; i++)
            {
                list.Add(originalstrs[i]);
            }
            return list;
        }

        /// <summary>
        /// Uses float.Parse rather than TryParse, so an empty or non-numeric field throws instead
        /// of becoming 0.
        /// </summary>
        public static List<float> ParseStringToFloatList(string str) {
            List<float> list = new List<float>();
            string[] originalstrs = str.Split(splitStrs[0]);
            for (int i = 0; i < originalstrs.Length; i++) {
                list.Add(float.Parse(originalstrs[i]));
            }
            return list;
        }

        /// <summary>
        /// Unlike the other int parsers, fields that fail to parse are dropped, so "1,x,3" gives
        /// [1,3] and "" gives an empty list.
        /// </summary>
        public static List<int> ParseStringToIntList(string str) {
            List<int> list = new List<int>();
            string[] originalstrs = str.Split(splitStrs[0]);
            for (int i = 0;i < originalstrs.Length; i++) {
                int tempValue;
                if(int.TryParse(originalstrs[i],out tempValue))
                list.Add(tempValue);
            }
            return list;
        }
        /// <summary>
        /// 断言函数
        /// </summary>
        /// <param name="bIsRight">是否正确</param>
        /// <param name="msg">打印信息</param>
        public static void Check(bool bIsRight, string msg)
        {
            // A failed check only logs through Debug.LogError, and execution continues afterwards.
            if (!bIsRight)
            {
                Debug.LogError(msg);
            }
        }

        /// <summary>
        /// Convert.ToInt32 throws on empty or non-numeric text, so this overload is strict while
        /// the ',' overload skips bad fields.
        /// </summary>
        public static List<int> ParseStringToIntList(string str, char split)
        {
            List<int> list = new List<int>();
            string[] originalstrs = str.Split(split);
            for (int i = 0; i < originalstrs.Length; i++)
            {
                list.Add(Convert.ToInt32(originalstrs[i]));
            }
            return list;
        }

        /// <summary>
        /// Splits on '|' into whole group strings without splitting fields, so "a,b|c" gives
        /// ["a,b","c"].
        /// </summary>
        public static List<string> ParseStringToStringLists(string str)
        {
            List<string> list = new List<string>();
            string[] originalstrs = str.Split(splitStrs[1]);
            for (int i = 0; i < originalstrs.Length; i++)
            {
                list.Add(originalstrs[i]);
            }
            return list;
        }

        /// <summary>
        /// Group split with a caller-chosen separator, giving the same result as
        /// ParseStringToStringList(str, split).
        /// </summary>
        public static List<string> ParseStringToStringLists(string str, char split)
        {
            List<string> list = new List<string>();
            string[] originalstrs = str.Split(split);
            for (int i = 0; i < originalstrs.Length; i++)
            {
                list.Add(originalstrs[i]);
            }
            return list;
        }

        public enum StageType
        {
            normal,
            hard,
            abyss
        }

        public enum MonsterType
        {
            normal,//普通
            elite,//精英
            leader,//小Boss
        }

        /// <summary>
        /// Accepts "(x,y)" or "x,y". Parentheses are removed first, then the first two ',' fields
        /// are parsed with float.Parse. So "(1.5,2)" gives (1.5,2), and a missing or non-numeric
        /// field throws.
        /// </summary>
        public static Vector2 ParseStringToVector2(string originalstr)
        {
            originalstr = originalstr.Replace(Util.splitStrs[3].ToString(), "");
            originalstr = originalstr.Replace(Util.splitStrs[4].ToString(), "");
            string[] strs = originalstr.Split(Util.splitStrs[0]);
            return new Vector2(float.Parse(strs[0]), float.Parse(strs[1]));
        }

        /// <summary>
        /// Same parenthesis stripping as the Vector2 parser, then four fields in r, g, b, a order,
        /// so "(1,0,0,1)" gives opaque red. Values go straight to the Color constructor, so 255
        /// stays 255 rather than being scaled to 1.
        /// </summary>
        public static Color ParseStringToColor(string originalstr)
        {
            originalstr = originalstr.Replace(Util.splitStrs[3].ToString(), "");
            originalstr = originalstr.Replace(Util.splitStrs[4].ToString(), "");
            string[] strs = originalstr.Split(Util.splitStrs[0]);
            return new Color(float.Parse(strs[0]), float.Parse(strs[1]), float.Parse(strs[2]), float.Parse(strs[3]));
        }

        public static float Range()
        {
            // Draws an integer from 0 to 99 and divides by 100, giving a value in steps of 0.01
            // from 0.00 to 0.99, so 1.0 is never returned. The trailing multiply by 1 leaves the
            // value unchanged.
            return UnityEngine.Random.Range(0, 100) / 100f * 1;
        }

        /// <summary>
        /// 根据世界坐标获取Canvas坐标 由于NGUI改为UGUI，世界坐标转换为Canvas坐标需要计算
        /// </summary>
        public static Vector2 WorldToCanvasPos(Canvas canvas, Vector3 world)
        {
            Vector2 tmp;
            // The world point is seen by the main camera; an overlay canvas takes no camera.
            Camera uiCamera = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            // The world point goes to screen space through Camera.main, then into the local space
            // of the canvas root's RectTransform. The result is therefore relative to that
            // RectTransform's pivot.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Camera.main.WorldToScreenPoint(world), uiCamera, out tmp);
            return tmp;
        }

        /// <summary>
        /// Gray material cache shared by every GrayImg call and filled lazily by GrayMat.
        /// </summary>
        private static Material grayMat;

        public static Material GrayMat
        {
            get
            {
                // Loads on first access only, and later reads reuse the cached instance. If the
                // load returns null, the next read tries again.
                if (grayMat == null)
                {
                    grayMat = ResManager.Instance.Load<Material>("Materials/Gray");
                }
                return grayMat;
            }
        }

        /// <summary>
        /// 将一个图片变灰或者变恢复
        /// </summary>
        /// <param name="flag">true为变灰，false为变恢复</param>
        public static void GrayImg(Transform target, bool flag)
        {
            if (target != null)
            {
                // Passing true includes inactive children, so images hidden at call time are also
                // grayed or restored.
                var imgs = target.GetComponentsInChildren<Image>(true);
                Material mat = null;
                // Restoring assigns null, which sends each Image back to the default UI material.
                // Any custom material set on those images earlier is dropped as well.
                if (flag)
                {
                    mat = GrayMat;
                }
                foreach (var img in imgs)
                {
                    img.material = mat;
                }
            }
        }

        /// <summary>
        /// 显示必做任务的多少小方格
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="rankCnt"></param>
        public static void ShowRanks(Transform trans, int rankCnt)
        {
            if (trans != null)
            {
                // Hides every child first, then shows exactly rankCnt of them, so lowering the
                // count hides the extras rather than destroying them.
                foreach (Transform item in trans)
                {
                    item.gameObject.SetActive(false);
                }

                // trans must already have at least one child to act as the template, since
                // GetChild throws on a transform with no children.
                var template = trans.GetChild(0);
                if (template != null)
                {
                    for (int i = 0; i < rankCnt; i++)
                    {


                        // Children are looked up by the names "0", "1" and so on, and a missing
                        // one is cloned from the first child and named by its index. If the
                        // template is not named "0" it stays hidden while the clones show. For
                        // rankCnt 3 with only such a template, clones "0", "1" and "2" are made on
                        // the first call and reused later.
                        var rank = trans.Find(i.ToString());
                        if (rank == null)
                        {
                            rank = GameObject.Instantiate(template, trans);
                            rank.name = i.ToString();
                        }
                        rank.gameObject.SetActive(true);
                    }
                }
            }
        }
        /// <summary>
        /// 从一个字符串里面去一个数字返回
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int GetIntFromString(string str)
        {
            int i = 0;
            // Takes the first unsigned whole number only, so "-5" reads as 5 and "1.5" as 1.
            Regex rx = new Regex("\\d+");
            // Returns 0 when the string holds no digits. A digit run beyond int range throws from
            // Convert.ToInt32.
            if (rx.IsMatch(str))
            {
                var list = rx.Matches(str);
                i = Convert.ToInt32(list.Count > 0 ? list[0].ToString() : "");

            }
            return i;
        }

        public static float GetFloatFromString(string str)
        {
            float value = 0;
            // Matches a digit run with an optional dot and fraction and takes the first match, so
            // "atk 12.5%" gives 12.5. A leading minus sign is ignored, and ".5" reads as 5.
            Regex rx = new Regex("\\d+\\.?\\d*");
            if (rx.IsMatch(str))
            {
                var list = rx.Matches(str);
                value = Convert.ToSingle(list.Count > 0 ? list[0].ToString() : "");
            }
            return value;
        }

        /// <summary>
        /// 把字符串里的数字替换为val加addVal的结果
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string AddValueToString(string str, int val, int addVal)
        {
            // Every number in str is replaced, not just the first, and each is replaced by the
            // same sum. "3 to 5" with val 10 and addVal 2 gives "12 to 12".
            return Regex.Replace(str, "\\d+\\.?\\d*", (val + addVal).ToString());
        }

        public static string AddValueToString(string str, float val, float addVal)
        {
            // Float overload that formats the sum with float.ToString, so a whole sum such as 2
            // shows no decimals.
            return Regex.Replace(str, "\\d+\\.?\\d*", (val + addVal).ToString());
        }

        public static string AddValueToString(string str, float val)
        {
            // Puts val itself in place of every number, with no offset.
            return Regex.Replace(str, "\\d+\\.?\\d*", val.ToString());
        }

        /// <summary>
        /// 设置图片
        /// </summary>
        /// <param name="path"></param>
        /// <param name="iconTran"></param>
        public static void SetImage(Transform iconTran, string path, bool setNative = true)
        {
            // Needs both a Transform and a non-empty path. Otherwise only a log line is written
            // and nothing changes.
            if (iconTran != null && !string.IsNullOrEmpty(path))
            {

                var img = iconTran.GetComponent<Image>();
                if (img != null)
                {
                    var sprite = ResManager.Instance.Load<Sprite>(path);
                    if (sprite != null && img != null)
                    {
                        img.sprite = sprite;
                        // SetNativeSize resizes the RectTransform to the sprite's pixel size. Pass
                        // false to keep the size set by the layout.
                        if (setNative)
                        {
                            img.SetNativeSize();
                        }
                    }
                    // The object is shown only when the sprite loaded, so a bad path hides the
                    // icon instead of leaving the previous sprite visible.
                    iconTran.SetActive(sprite != null);
                }
            }
            else
            {
                Debug.Log("SetImage iconTran is null or path is null");
            }
        }

        public static void SetImage(Transform iconTran, Sprite sprite, bool setNative = true)
        {
            // Same rules as the path overload but with no load step. A null Transform is ignored
            // without logging, and a null sprite hides the object.
            if (iconTran != null)
            {
                Image img = iconTran.GetComponent<Image>();
                if (img != null)
                {
                    if (sprite != null)
                    {
                        img.sprite = sprite;
                        if (setNative)
                        {
                            img.SetNativeSize();
                        }
                    }
                    iconTran.gameObject.SetActive(sprite != null);
                }
            }
        }

        /// <summary>
        /// 变长参数拼接字符串
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string StringBuilder(params object[] args)
        {
            string result = string.Empty;
            // A null args array or no arguments yields string.Empty. Null elements add nothing
            // because StringBuilder.Append(object) skips null. Inside this method the name
            // StringBuilder refers to the System.Text type, since new requires a type.
            var len = args != null ? args.Length : 0;
            if (len > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < len; i++)
                {
                    sb.Append(args[i]);
                }
                result = sb.ToString();
            }
            return result;
        }

        public static string GetTimeString(int time)
        {
            // Splits seconds into zero-padded minutes and seconds, so 125 gives "02:05". Minutes
            // are not wrapped into hours, so 3725 gives "62:05". A negative time such as -65 gives
            // "-01:-05".
            var min = time / 60;
            var sec = time % 60;
            return StringBuilder(string.Format("{0:00}", min), ":", string.Format("{0:00}", sec));
        }

        /// <summary>
        /// 修改特效层级
        /// </summary>
        /// <param name="count">层级修改值</param>
        /// <param name="effect">特效</param>
        public static void ChangeEffectLayer(int count, GameObject effect)
        {
            // The implicit bool test on a GameObject is false both for null and for destroyed
            // objects.
            if (effect)
            {
                // Without the includeInactive flag only active renderers are found, so children
                // inactive at call time keep their old order.
                var particleRenders = effect.GetComponentsInChildren<ParticleSystemRenderer>();
                for (int i = 0; i < particleRenders.Length; ++i)
                {
                    // The shift is relative, so calling twice with 10 adds 20. Passing the
                    // negative count undoes it.
                    particleRenders[i].sortingOrder = particleRenders[i].sortingOrder + count;
                }
                var meshRenderers = effect.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshRenderers.Length; ++i)
                {
                    meshRenderers[i].sortingOrder = meshRenderers[i].sortingOrder + count;
                }
            }
        }

        /// <summary>
        /// string 与 int 互转 当json约束Dictionary的key只能为string时，用于包装
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public static Dictionary<string, int> ParseIntDicToString(Dictionary<int, int> dic)
        {
            // Copies the entries with each key turned into its decimal text. Enumerating a null
            // dic throws.
            Dictionary<string, int> dict = new Dictionary<string, int>();
            foreach (var l in dic)
            {
                dict.Add(l.Key.ToString(), l.Value);
            }
            return dict;
        }

        public static Dictionary<int, int> ParseStringDicToInt(Dictionary<string, int> dic)
        {
            Dictionary<int, int> dict = new Dictionary<int, int>();
            foreach (var l in dic)
            {
                // int.Parse throws on any key that is not an integer. "007" and "7" both map to 7,
                // so the second of them makes Add throw.
                dict.Add(int.Parse(l.Key), l.Value);
            }
            return dict;
        }

        /// <summary>
        /// int 与 string 键互转
        /// </summary>
        public static Dictionary<string, float> ParseFloatDicToString(Dictionary<int, float> dic)
        {
            Dictionary<string, float> dict = new Dictionary<string, float>();
            // Null input returns an empty dictionary here, unlike the int-value version.
            if (dic != null)
            {
                foreach (var l in dic)
                {
                    dict.Add(l.Key.ToString(), l.Value);
                }
            }
            return dict;
        }

        public static Dictionary<int, float> ParseStringDicToFloat(Dictionary<string, float> dic)
        {
            // No null guard, and keys go through int.Parse, so the same throwing cases as
            // ParseStringDicToInt apply.
            Dictionary<int, float> dict = new Dictionary<int, float>();
            foreach (var l in dic)
            {
                dict.Add(int.Parse(l.Key), l.Value);
            }
            return dict;
        }
        /// <summary>
        /// 随机不重复
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="count">个数</param>
        /// <returns></returns>
        public static List<T> RandomListNoRepeat<T>(List<T> list, int count)
        {
            // Draws up to count items and removes each drawn slot from the caller's list, so the
            // input is consumed. A draw that hits a value already taken removes it but adds
            // nothing, so lists with repeated values can return fewer than count items. For
            // [a,b,c] and count 2, two distinct items come back and one is left in the list.
            List<T> outlist = new List<T>();
            int tempCount = list.Count;
            // The loop count is fixed at min(count, list.Count) before any removal. With distinct
            // values, a count larger than the list returns every item in random order.
            int length = Mathf.Min(count, tempCount);
            for (int i = 0; i < length; ++i)
            {
                int index = UnityEngine.Random.Range(0, list.Count);
                if (list.Count > 0 && index < list.Count)
                {
                    if (outlist.Contains(list[index]))
                    {
                        list.RemoveAt(index);
                    }
                    else
                    {
                        outlist.Add(list[index]);
                        list.RemoveAt(index);
                    }
                }
            }
            return outlist;
        }

        public static List<T> RandomListNoRepeat2<T>(List<T> list, int count)
        {
            List<T> outlist = new List<T>();
            // Works on a copy, so the caller's list is left unchanged. Apart from that it behaves
            // like RandomListNoRepeat, including returning fewer results when values repeat.
            List<T> templist = new List<T>(list);
            int tempCount = templist.Count;
            int length = Mathf.Min(count, tempCount);
            for (int i = 0; i < length; ++i)
            {
                int index = UnityEngine.Random.Range(0, templist.Count);
                if (templist.Count > 0 && index < templist.Count)
                {
                    if (outlist.Contains(templist[index]))
                    {
                        templist.RemoveAt(index);
                    }
                    else
                    {
                        outlist.Add(templist[index]);
                        templist.RemoveAt(index);
                    }
                }
            }
            return outlist;
        }


        public static Dictionary<T,K> AddDicToDic<T,K>(Dictionary<T,K> dictionary)
        {
            // Builds a new dictionary with the same pairs. Reference-type values still point to
            // the same objects, and the copy uses the default key comparer rather than the
            // source's.
            Dictionary<T, K> dic = new Dictionary<T, K>();
            foreach (var item in dictionary)
            {
                dic.Add(item.Key, item.Value);
            }

            return dic;
        }


        /// <summary>
        /// 将DateTime转换为Unix时间戳
        /// </summary>
        /// <param name="time">C#中DateTime类型</param>
        /// <returns>以秒为单位的整型</returns>
        public static long GetDateTimeUnix(DateTime time)
        {
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Converts to UTC first, so local and UTC inputs give the same stamp, and a DateTime
            // of Unspecified kind is treated as local. The cast drops fractions of a second.
            long unixTime = (long)(time.ToUniversalTime() - startTime).TotalSeconds;
            return unixTime;
        }

        public static DateTime TimeStampToDateTime(long timeStamp,bool inMilli = false)
        {
           // inMilli selects milliseconds instead of seconds. The result is given in the device's
           // local time zone, so it matches the input to GetDateTimeUnix only to the whole second.
           DateTime dateTime = (inMilli ? DateTimeOffset.FromUnixTimeMilliseconds(timeStamp) : DateTimeOffset.FromUnixTimeSeconds(timeStamp)).LocalDateTime;
            return dateTime;
        }

        //获取适配比例  屏幕宽高比与16:9的比值
        public static float GetAdaptRatio()
        {
            int w = Screen.width;
            int h = Screen.height;
            int w1 = 1920;
            int h1 = 1080;
            var s = w1 * 1f / h1; ;//固定长宽比
            // Divides the screen aspect by 16:9. This gives 1.0 on 1920x1080, 1.25 on 2400x1080
            // and 0.75 on 1440x1080.
            float r = (w * 1f / h) / s;

            return r;
        }

        public static Transform Clone(Transform template, Transform parent, int index, bool hideTemplate = true)
        {
            // The template is hidden before Instantiate, so a new clone starts inactive and its
            // OnEnable runs only when it is activated below.
            if (hideTemplate) template.SetActive(false);
            // Reuses the child named by index or clones the template under that name. Calling with
            // indices 0..n-1 therefore builds a list of n items that later calls reuse. Children
            // with indices beyond those requested are left as they are.
            var t = parent.Find(index.ToString());
            if (t == null)
            {
                t = UnityEngine.Object.Instantiate(template, parent);
                t.name = index.ToString();

            }
            t.SetActive(true);
            return t;
        }
    }
