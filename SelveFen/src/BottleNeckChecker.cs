/*
 * Times nested sections of code and writes the timings to an XML file as a tree. BottleNeckChecker
 * keeps static state shared by all callers: a root node, a cursor (currentNode) and an active
 * flag. Initialize creates the root and starts its stopwatch. Enter adds a child under the cursor,
 * names it after the calling method and starts it; Leave stops the cursor and moves it up to the
 * parent. SelectCategory stops the cursor's chain below the root, then walks or creates named
 * children from the root. OutputXml stops every node and serializes the tree recursively into a
 * time-stamped file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace SelveFen
{
    /// <summary>
    /// ボトルネック検知用ツリー
    /// </summary>
    public class BottleNeckCheckerNode
    {
        /// <summary>
        /// Null only for a tree's root; DeepLevel and the checker's upward walks stop when they
        /// reach it.
        /// </summary>
        private BottleNeckCheckerNode parentNode = null;
        /// <summary>
        /// Kept in insertion order, which is also the XML output order; sibling names may repeat,
        /// because Enter always adds a new node.
        /// </summary>
        private List<BottleNeckCheckerNode> childNodes = null;
        private string name = null;
        /// <summary>
        /// -1 means no ID; AddXmlElementAttribute writes the ID attribute only for values of zero
        /// or more.
        /// </summary>
        private int id = -1;
        private Stopwatch stopWatch = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        public BottleNeckCheckerNode(BottleNeckCheckerNode parentNode, string name)
        {
            this.parentNode = parentNode;
            this.childNodes = new List<BottleNeckCheckerNode>();
            this.name = name;
            this.id = -1;
            // Each node owns its own Stopwatch. Start after Stop resumes it rather than resetting
            // it, so repeated entries into the same node add up.
            this.stopWatch = new Stopwatch();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="id"></param>
        public BottleNeckCheckerNode(BottleNeckCheckerNode parentNode, string name, int id) : this(parentNode, name)
        {
            // The chained constructor first sets id to -1, and this assignment then overrides it.
            this.id = id;
        }

        /// <summary>
        /// 親Nodeの取得
        /// </summary>
        public BottleNeckCheckerNode ParentNode => this.parentNode;

        /// <summary>
        /// 階層深さの取得
        /// </summary>
        /// <returns></returns>
        public int DeepLevel
        {
            get
            {
                // Recursive, so the cost grows with depth: the root gives 0 and a child of a child
                // of the root gives 2.
                if (parentNode != null)
                    return parentNode.DeepLevel + 1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// 末尾にノードを追加
        /// </summary>
        /// <param name="node"></param>
        public void AddChildNode(BottleNeckCheckerNode node)
        {
            childNodes.Add(node);
        }

        /// <summary>
        /// 指定のNameのNodeが含まれているかチェック
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ContainsNode(string name)
        {
            return TryGetNode(name, out _);
        }

        /// <summary>
        /// 指定のNameのNodeを取得
        /// </summary>
        /// <param name="name"></param>
        /// <param name="findNode"></param>
        /// <returns></returns>
        public bool TryGetNode(string name, out BottleNeckCheckerNode findNode)
        {
            // Searches only direct children, not deeper descendants, by ordinal string equality;
            // when names repeat, the first match wins.
            foreach (var node in childNodes)
            {
                if (node.name == name)
                {
                    findNode = node;
                    return true;
                }
            }

            findNode = null;
            return false;
        }


        /// <summary>
        /// 計測開始
        /// </summary>
        public void Start()
        {
            stopWatch.Start();
        }

        /// <summary>
        /// 計測終了
        /// </summary>
        public void Stop()
        {
            stopWatch.Stop();
        }

        /// <summary>
        /// Nodeのパラメータをセット
        /// </summary>
        /// <param name="xmlElement"></param>
        public void AddXmlElementAttribute(XmlElement xmlElement)
        {
            // Converts raw ticks to seconds. For example, 5,000,000 ticks at a frequency of
            // 10,000,000 gives 0.5.
            double ticks = stopWatch.ElapsedTicks;
            double frequency = Stopwatch.Frequency;
            double time = ticks / frequency;

            xmlElement.SetAttribute("Name", name);
            // double.ToString uses the current culture, so the decimal separator follows the
            // machine's settings.
            xmlElement.SetAttribute("Time", time.ToString());

            if (id >= 0)
            {
                xmlElement.SetAttribute("ID", id.ToString());
            }
        }

        /// <summary>
        /// XMLへ出力
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="xmlNode"></param>
        public void OutputXml(XmlDocument xmlDoc, XmlNode xmlNode)
        {
            // Only element nodes can take children, so any other node type is silently skipped.
            if (xmlNode is not XmlElement xmlElement)
                return;
            // The child is created in the parent's namespace so that it inherits the document's
            // default namespace instead of being written with an empty xmlns.
            var xmlChildElement = xmlDoc.CreateElement("Node", xmlNode.NamespaceURI);
            if (xmlChildElement == null)
                return;

            xmlElement.AppendChild(xmlChildElement);
            AddXmlElementAttribute(xmlChildElement);

            // Depth-first recursion: each node's element is appended before its children's
            // elements are.
            foreach (BottleNeckCheckerNode node in childNodes)
            {
                node.OutputXml(xmlDoc, xmlChildElement);
            }
        }
    }

    /// <summary>
    /// ボトルネック箇所調査（処理時間計測）
    /// </summary>
    public class BottleNeckChecker
    {
        // rootNode
        private static BottleNeckCheckerNode rootNode = null;

        // current node
        private static BottleNeckCheckerNode currentNode = null;

        // 動作中フラグ
        private static bool isActive = false;

        /// <summary>
        /// 初期化
        /// </summary>
        public static void Initialize()
        {
            // Calling Initialize again discards the previous tree and starts timing afresh.
            rootNode = new BottleNeckCheckerNode(null, "Root");
            currentNode = rootNode;
            currentNode.Start();
            isActive = true;
        }

        /// <summary>
        /// 解析
        /// </summary>
        public static void Parse()
        {
            if (rootNode == null)
                return;

            // A null path stops every node from the cursor up to, but not including, the root, and
            // leaves the cursor where it was.
            SelectCategory(null);

            // The root is stopped separately because SelectCategory's loop leaves it running.
            rootNode.Stop();

            isActive = false;
        }

        /// <summary>
        /// 計測を再開
        /// </summary>
        public static void Restart()
        {
            if (rootNode == null)
                return;

            // Resumes only the root; child nodes stay stopped until SelectCategory or Enter starts
            // them again.
            rootNode.Start();

            isActive = true;
        }

        /// <summary>
        /// カテゴリの指定 Rootから'\'で区切って階層を指定できる。
        ///  "A\B\C" : Cという階層に入る
        /// </summary>
        /// <param name="categoryPath"></param>
        public static void SelectCategory(string categoryPath)
        {
            // 動作中でない場合は何もしない
            if (!isActive)
                return;

            // start計測はstack(push)でやっているので、ユニークの保証はできていない。（同名Nodeが各branchに重複しているかもしれない）
            // 階層をあげて、RootNodeまで戻る
            BottleNeckCheckerNode parseNode = currentNode;
            // Excludes the root so that total time keeps running between categories. For example,
            // with the cursor on C in "A\B\C", this stops C, then B, then A.
            while (parseNode != null && parseNode != rootNode)
            {
                // 停止処理
                parseNode.Stop();
                parseNode = parseNode.ParentNode;
            }

            // An empty path only stops the chain and does not move the cursor.
            if (string.IsNullOrEmpty(categoryPath))
                return;

            // 文字列を分解して階層を掘っていく
            string[]nameArray = categoryPath.Split('\\');
            // Resolution always starts from the root, whatever the cursor was, and reuses existing
            // children. Selecting "A" twice therefore adds both intervals to the same A node, and
            // an empty segment such as in "A\\B" gives a node with an empty name.
            currentNode = rootNode;
            foreach (string path in nameArray)
            {
                if (!currentNode.TryGetNode(path, out BottleNeckCheckerNode node))
                {
                    node = new BottleNeckCheckerNode(currentNode, path);
                    currentNode.AddChildNode(node);
                }

                // 計測開始
                node.Start();

                currentNode = node;
            }
        }

        public static void Enter()
        {
            if (!isActive)
                return;
            // A depth of 2 skips the private Enter and this public overload, so the node is named
            // after the method that called the public Enter.
            Enter("", -1, 2);
        }

        public static void Enter(Autodesk.Revit.DB.Element element)
        {
            if (!isActive)
                return;
            // Appends " : name(full type name)" and passes the element's ID, so the node gets an
            // ID attribute in the XML.
            string additional = " : " + element.Name + "(" + element.GetType().ToString() + ")";
            Enter(additional, ElementIdUtils.ToIntValue(element.Id), 2);
        }

        public static void Enter(string ext, Autodesk.Revit.DB.Element element)
        {
            if (!isActive)
                return;
            string additional = " : " + element.Name + "(" + element.GetType().ToString() + ")";
            // The caller's text goes before the element suffix, giving for example "ext :
            // name(type)".
            if (!string.IsNullOrEmpty(ext))
                additional = ext + additional;
            Enter(additional, ElementIdUtils.ToIntValue(element.Id), 2);
        }

        public static void Enter(string ext)
        {
            if (!isActive)
                return;
            Enter(ext, -1, 2);
        }

        private static void Enter(string ext, int id, int deepStack)
        {
            if (!isActive)
                return;

            string nodeName = "Unknown";
            // Frame 0 is this method, so deepStack counts frames outward from here.
            StackFrame stackFrame = new StackFrame(deepStack);
            if (stackFrame != null)
            {
                nodeName = stackFrame.GetMethod().DeclaringType.FullName;
                if (!string.IsNullOrEmpty(nodeName))
                {
                    // Strips the namespace: "X.Y.Foo" becomes "Foo". A nested type keeps its
                    // "Outer+Inner" form, because the last dot comes before "Outer".
                    var index = nodeName.LastIndexOf('.');
                    if(index>=0)
                    {
                        nodeName = nodeName.Substring(index + 1);
                    }
                }
                nodeName = nodeName + "." + stackFrame.GetMethod().Name;
            }

            if (!string.IsNullOrEmpty(ext))
            {
                nodeName += ext;
            }
            // Unlike SelectCategory, this never reuses a sibling of the same name. Entering the
            // same method 100 times under one parent makes 100 sibling nodes.
            BottleNeckCheckerNode addedNode = new BottleNeckCheckerNode(currentNode, nodeName, id);
            currentNode.AddChildNode(addedNode);

            // カレントを更新
            currentNode = addedNode;

            // 開始時間
            currentNode.Start();
        }

        /// <summary>
        /// 1階層スタックから抜ける
        /// </summary>
        public static void Leave()
        {
            if (!isActive)
                return;

            // 終了
            currentNode.Stop();
            // Pops one level, so each Enter should be matched by exactly one Leave.
            currentNode = currentNode.ParentNode;
        }

        /// <summary>
        /// 計測データを XMLファイルに出力する
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="logHeaderName"></param>
        public static bool OutputXml(string fileName, string logHeaderName)
        {
            if (rootNode == null)
                return false;

            // 全て停止
            BottleNeckCheckerNode parseNode = currentNode;
            // Unlike SelectCategory, this walk includes the root. isActive is left unchanged, so
            // later calls still record.
            while (parseNode != null)
            {
                // 停止処理
                parseNode.Stop();
                parseNode = parseNode.ParentNode;
            }

            // The log folder sits under the user's Documents folder. If creating it throws, the
            // method returns false without writing anything.
            string outputFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) +"\\SelveFen LogFiles";
            bool result = true;
            if(!System.IO.Directory.Exists(outputFolder))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(outputFolder);
                }
                catch (System.Exception)
                {
                    result = false;
                }
            }
                
            // フォルダーが作成できなかったらそこが終り
            if(!result)
            {
                return false;
            }


            var xmlDoc = new XmlDocument();
            // Writes a fixed root element with a default namespace; the whole node tree goes under
            // it, starting with a "Node" element named "Root".
            xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n" +
                   "<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\" >\n" +
                   "</root>");
            rootNode.OutputXml(xmlDoc, xmlDoc.DocumentElement);

            // ファイル名の作成　ログ名、＋　時間　＋　ファイル名
            var now = DateTime.Now;
            // The local time is formatted as yyyyMMdd_HHmmss_ with zero padding.
            var preFixNowTimeName = now.Year.ToString("D4") +
                now.Month.ToString("D2") +
                now.Day.ToString("D2") +
                "_" +
                now.Hour.ToString("D2") +
                now.Minute.ToString("D2") +
                now.Second.ToString("D2") +
                "_";
            // The path is built as header_timestamp_name.xml. For example, header "Import" and
            // file name "C:\a\plan.rvt" give "Import_<yyyyMMdd_HHmmss>_plan.xml".
            outputFolder = outputFolder + "\\" + logHeaderName +"_" +preFixNowTimeName + System.IO.Path.GetFileNameWithoutExtension(fileName) + ".xml";
            // Unlike directory creation, exceptions from Save are not caught here.
            xmlDoc.Save(outputFolder);
            return true;
        }
    }
}
