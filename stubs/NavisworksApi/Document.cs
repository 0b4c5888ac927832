// Stand-in for the Navisworks .NET API (Autodesk.Navisworks.Api): one in-memory document of
// models made of named items with triangles, and the application object that holds it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;

namespace Autodesk.Navisworks.Api
{
    public static class Application
    {
        public static Document MainDocument { get; } = new Document();
        public static Document ActiveDocument => MainDocument;
        public static ApplicationGui Gui { get; } = new ApplicationGui();
        public static PluginsCollection Plugins { get; } = new PluginsCollection();
    }

    public class ApplicationGui
    {
        public IWin32Window MainWindow { get; set; }
    }

    public class NativeHandle
    {
        public bool IsDisposed { get; internal set; }
        public bool IsSameInstance(NativeHandle other) => ReferenceEquals(this, other);
    }

    public class Model : NativeHandle
    {
        public string FileName { get; internal set; }
        public string SourceFileName { get; internal set; }
        public ModelItem RootItem { get; internal set; }
        public Transform3D Transform { get; } = new Transform3D();
    }

    public class ModelItem : NativeHandle
    {
        internal readonly List<ModelItem> children = new List<ModelItem>();
        /// <summary>
        /// Triangles in world coordinates, nine values each.
        /// </summary>
        public readonly List<double[]> Triangles = new List<double[]>();
        public string DisplayName { get; set; }
        public ModelItem Parent { get; internal set; }
        public Model Model { get; internal set; }
        public bool IsHidden { get; internal set; }
        public Color OverrideColor { get; internal set; }
        public double OverrideTransparency { get; internal set; }
        /// <summary>
        /// Box of geometry that is not made of triangles (external geometry), if any.
        /// </summary>
        public BoundingBox3D ExternalBox { get; set; }

        public ModelItemEnumerableCollection Children => new ModelItemEnumerableCollection(children);
        public ModelItemEnumerableCollection AncestorsAndSelf
        {
            get
            {
                List<ModelItem> list = new List<ModelItem>();
                for (ModelItem i = this; i != null; i = i.Parent) list.Insert(0, i);
                return new ModelItemEnumerableCollection(list);
            }
        }
        public ModelItemEnumerableCollection DescendantsAndSelf
        {
            get
            {
                List<ModelItem> list = new List<ModelItem> { this };
                foreach (ModelItem c in children) list.AddRange(c.DescendantsAndSelf);
                return new ModelItemEnumerableCollection(list);
            }
        }

        public void AddChild(ModelItem child)
        {
            child.Parent = this;
            child.Model = Model;
            children.Add(child);
        }

        /// <summary>
        /// Box of this item's triangles and its descendants'.
        /// </summary>
        public BoundingBox3D BoundingBox()
        {
            BoundingBox3D box = BoundingBox3D.Empty;
            foreach (ModelItem item in DescendantsAndSelf)
                if (item.ExternalBox != null) box = box.Extend(item.ExternalBox);
            foreach (ModelItem item in DescendantsAndSelf)
                foreach (double[] t in item.Triangles)
                    for (int i = 0; i < 9; i += 3)
                        box = box.Extend(new Point3D(t[i], t[i + 1], t[i + 2]));
            return box;
        }

        /// <summary>
        /// Hidden itself or under a hidden ancestor.
        /// </summary>
        public bool IsHiddenInView => AncestorsAndSelf.Any(i => i.IsHidden);
        public override string ToString() => DisplayName;
    }

    public class ModelItemEnumerableCollection : IEnumerable<ModelItem>
    {
        private readonly List<ModelItem> mItems;
        internal ModelItemEnumerableCollection(List<ModelItem> items) { mItems = items; }
        public IEnumerator<ModelItem> GetEnumerator() => mItems.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ModelItemCollection : IEnumerable<ModelItem>
    {
        private readonly List<ModelItem> mItems = new List<ModelItem>();
        public ModelItemCollection() { }
        public ModelItemCollection(IEnumerable<ModelItem> items) { mItems.AddRange(items); }
        public int Count => mItems.Count;
        public ModelItem this[int index] => mItems[index];
        public void Add(ModelItem item) { mItems.Add(item); }
        public void AddRange(IEnumerable<ModelItem> items) { mItems.AddRange(items); }
        /// <summary>
        /// Replaces the contents with every item of the document that is neither in the
        /// collection nor an ancestor or descendant of one that is.
        /// </summary>
        public void Invert(Document document)
        {
            HashSet<ModelItem> keep = new HashSet<ModelItem>();
            foreach (ModelItem i in mItems)
            {
                keep.UnionWith(i.AncestorsAndSelf);
                keep.UnionWith(i.DescendantsAndSelf);
            }
            List<ModelItem> inverted = document.AllItems.Where(i => !keep.Contains(i)).ToList();
            mItems.Clear();
            mItems.AddRange(inverted);
        }
        public IEnumerator<ModelItem> GetEnumerator() => mItems.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DocumentModels : IEnumerable<Model>
    {
        internal readonly List<Model> models = new List<Model>();
        private readonly Document mDocument;
        internal DocumentModels(Document document) { mDocument = document; }
        public int Count => models.Count;
        public Model this[int index] => models[index];
        public void SetHidden(IEnumerable<ModelItem> items, bool hidden)
        {
            foreach (ModelItem i in items.ToList()) i.IsHidden = hidden;
            mDocument.Changed();
        }
        public void OverridePermanentColor(IEnumerable<ModelItem> items, Color color)
        {
            foreach (ModelItem i in items.ToList()) i.OverrideColor = color;
            mDocument.Changed();
        }
        /// <summary>
        /// 0 is opaque, 1 fully transparent.
        /// </summary>
        public void OverridePermanentTransparency(IEnumerable<ModelItem> items, double transparency)
        {
            foreach (ModelItem i in items.ToList()) i.OverrideTransparency = transparency;
            mDocument.Changed();
        }
        public void ResetPermanentMaterials(IEnumerable<ModelItem> items)
        {
            foreach (ModelItem i in items.ToList())
            {
                i.OverrideColor = null;
                i.OverrideTransparency = 0;
            }
            mDocument.Changed();
        }
        public IEnumerator<Model> GetEnumerator() => models.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DocumentCurrentSelection
    {
        private readonly List<ModelItem> mItems = new List<ModelItem>();
        public event EventHandler Changed;
        public ModelItemCollection SelectedItems => new ModelItemCollection(mItems);
        public void CopyFrom(IEnumerable<ModelItem> items)
        {
            List<ModelItem> list = items.ToList();
            mItems.Clear();
            mItems.AddRange(list);
            Changed?.Invoke(this, EventArgs.Empty);
        }
        public void Clear() => CopyFrom(new ModelItem[0]);
    }

    public class DocumentCurrentViewpoint
    {
        private readonly Document mDocument;
        internal DocumentCurrentViewpoint(Document document) { mDocument = document; }
        public Viewpoint Value { get; private set; } = new Viewpoint();
        public Viewpoint CreateCopy() => Value.CreateCopy();
        public void CopyFrom(Viewpoint value)
        {
            Value = value.CreateCopy();
            mDocument.Changed();
        }
    }

    public class DocumentTool
    {
        private Tool mValue = Tool.Select;

        /// <summary>
        /// Any other tool ends the custom tool plug-in.
        /// </summary>
        public Tool Value
        {
            get => mValue;
            set
            {
                mValue = value;
                if (value != Tool.CustomToolPlugin)
                {
                    CustomTool = null;
                    CustomToolPluginId = "";
                }
            }
        }
        public string CustomToolPluginId { get; private set; } = "";
        public ToolPlugin CustomTool { get; private set; }
        public void SetCustomToolPlugin(ToolPlugin plugin)
        {
            Value = Tool.CustomToolPlugin;
            CustomTool = plugin;
            CustomToolPluginId = plugin == null ? "" : plugin.Id;
        }
    }

    public class Document
    {
        public Document()
        {
            Models = new DocumentModels(this);
            CurrentViewpoint = new DocumentCurrentViewpoint(this);
        }

        /// <summary>
        /// Loads a non-mesh file into a model of the document; set by the host program.
        /// </summary>
        public static Func<Document, string, Model> ExternalLoader;

        public DocumentModels Models { get; }
        public DocumentCurrentSelection CurrentSelection { get; } = new DocumentCurrentSelection();
        public DocumentCurrentViewpoint CurrentViewpoint { get; }
        public DocumentTool Tool { get; } = new DocumentTool();
        public View ActiveView { get; set; }
        public Units Units { get; set; } = Units.Meters;
        public string FileName { get; private set; } = "";
        public string SuggestedFileName => string.IsNullOrEmpty(FileName) ? "Untitled.nwd" : Path.ChangeExtension(FileName, ".nwd");
        public event EventHandler<FileSaveEventArgs> FileSaved;
        public event EventHandler ContentChanged;

        internal void Changed()
        {
            ContentChanged?.Invoke(this, EventArgs.Empty);
            ActiveView?.RequestDelayedRedraw(ViewRedrawRequests.All);
        }

        public IEnumerable<ModelItem> AllItems => Models.SelectMany(m => m.RootItem.DescendantsAndSelf);

        public BoundingBox3D BoundingBox()
        {
            BoundingBox3D box = BoundingBox3D.Empty;
            foreach (Model m in Models) box = box.Extend(m.RootItem.BoundingBox());
            return box;
        }

        /// <summary>
        /// An OBJ file gives one item per object ('o'); any other file goes to ExternalLoader.
        /// </summary>
        public bool MergeFile(string fileName)
        {
            // Only OBJ files are parsed by this stub itself; every other format depends on
            // ExternalLoader, whereas Navisworks reads the formats it supports on its own.
            Model model = Path.GetExtension(fileName).Equals(".obj", StringComparison.OrdinalIgnoreCase)
                ? ReadObj(fileName)
                : ExternalLoader?.Invoke(this, fileName);
            if (model == null)
                throw new InvalidOperationException("Cannot load " + fileName);
            AddModel(model);
            return true;
        }

        public void AddModel(Model model)
        {
            Models.models.Add(model);
            if (string.IsNullOrEmpty(FileName)) FileName = model.FileName;
            Changed();
        }

        public void RemoveModel(Model model)
        {
            foreach (ModelItem i in model.RootItem.DescendantsAndSelf) i.IsDisposed = true;
            model.IsDisposed = true;
            Models.models.Remove(model);
            if (Models.Count == 0) FileName = "";
            Changed();
        }

        public void Clear()
        {
            foreach (Model m in Models.ToList()) RemoveModel(m);
            CurrentSelection.Clear();
            FileName = "";
        }

        public void SaveFile(string fileName)
        {
            FileName = fileName;
            // In this stub the saved file is only plain text with each model's file name on its
            // own line, not a Navisworks document as the real SaveFile writes. FileName is updated
            // before the write and FileSaved is raised after it.
            File.WriteAllLines(fileName, Models.Select(m => m.FileName));
            FileSaved?.Invoke(this, new FileSaveEventArgs(fileName));
        }

        public static Model NewModel(string fileName)
        {
            Model model = new Model { FileName = fileName, SourceFileName = fileName };
            model.RootItem = new ModelItem { DisplayName = Path.GetFileName(fileName), Model = model };
            return model;
        }

        private static Model ReadObj(string fileName)
        {
            Model model = NewModel(fileName);
            List<double[]> vertices = new List<double[]>();
            ModelItem current = null;
            foreach (string raw in File.ReadAllLines(fileName))
            {
                string[] f = raw.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0) continue;
                if (f[0] == "o")
                {
                    current = new ModelItem { DisplayName = f.Length > 1 ? string.Join(" ", f.Skip(1)) : "Object" };
                    model.RootItem.AddChild(current);
                }
                else if (f[0] == "v")
                    vertices.Add(f.Skip(1).Take(3).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray());
                else if (f[0] == "f")
                {
                    if (current == null)
                    {
                        current = new ModelItem { DisplayName = "Object" };
                        model.RootItem.AddChild(current);
                    }
                    int[] idx = f.Skip(1).Select(s => int.Parse(s.Split('/')[0], CultureInfo.InvariantCulture)).Select(i => i < 0 ? vertices.Count + i : i - 1).ToArray();
                    for (int k = 1; k + 1 < idx.Length; k++)
                        current.Triangles.Add(vertices[idx[0]].Concat(vertices[idx[k]]).Concat(vertices[idx[k + 1]]).ToArray());
                }
            }
            return model;
        }
    }

    public static class PropertyCategoryNames { public const string Item = "LcOaNode"; }
    public static class DataPropertyNames { public const string ItemName = "LcOaSceneBaseUserName"; }

    public class VariantData
    {
        public string Value { get; }
        private VariantData(string value) { Value = value; }
        public static VariantData FromDisplayString(string value) => new VariantData(value);
    }

    /// <summary>
    /// Only the item-name property is known: it is the item's display name.
    /// </summary>
    public class SearchCondition
    {
        private readonly string mCategory, mProperty;
        private readonly VariantData mValue;
        private SearchCondition(string category, string property, VariantData value) { mCategory = category; mProperty = property; mValue = value; }
        public static SearchCondition HasPropertyByName(string categoryName, string propertyName) => new SearchCondition(categoryName, propertyName, null);
        public SearchCondition EqualValue(VariantData value) => new SearchCondition(mCategory, mProperty, value);
        internal bool Matches(ModelItem item)
        {
            if (mCategory != PropertyCategoryNames.Item || mProperty != DataPropertyNames.ItemName) return false;
            return mValue == null || item.DisplayName == mValue.Value;
        }
    }

    public class SearchConditionCollection : List<SearchCondition> { }

    public class ModelItemSelection
    {
        internal bool All { get; private set; }
        public void SelectAll() { All = true; }
    }

    public class Search
    {
        public SearchConditionCollection SearchConditions { get; } = new SearchConditionCollection();
        public ModelItemSelection Selection { get; } = new ModelItemSelection();
        public ModelItem FindFirst(Document document, bool synchronous)
        {
            if (!Selection.All) return null;
            return document.AllItems.FirstOrDefault(i => SearchConditions.All(c => c.Matches(i)));
        }
    }
}

namespace Autodesk.Navisworks.Api.DocumentParts
{
    /// <summary>
    /// Base of the parts a document is made of.
    /// </summary>
    public abstract class DocumentPart { }
}
