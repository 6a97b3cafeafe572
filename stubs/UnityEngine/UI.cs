// Stand-in for the Unity engine: the UI widgets, UnityEvent, and the ad service's plain stand-in.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
    }

    public class Graphic : UIBehaviour
    {
        // Nothing is drawn here: the host builds a mesh when it needs one.
        public void SetVerticesDirty() { }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public TextAnchor alignment;

        /// <summary>A line starts at the text's start and after each '\n'.</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                TextGenerator generator = new TextGenerator();
                generator.lines.Add(new UILineInfo());
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '\n') generator.lines.Add(new UILineInfo { startCharIdx = i + 1 });
                }
                return generator;
            }
        }
    }

    public class TextGenerator
    {
        public readonly IList<UILineInfo> lines = new List<UILineInfo>();
    }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Color color;
    }

    public class Button : UIBehaviour
    {
        public bool interactable = true;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public struct UIVertex
    {
        public Vector3 position;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> stream = new List<UIVertex>();

        public void GetUIVertexStream(List<UIVertex> output) => output.AddRange(stream);
        public void Clear() => stream.Clear();
        public void AddUIVertexTriangleStream(List<UIVertex> verts) => stream.AddRange(verts);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// Stand-in of the ad service: always ready, and a shown ad is printed.
    /// </summary>
    public static class Advertisement
    {
        public static bool IsReady() => true;
        public static void Show() => Console.WriteLine("Advertisement: an ad was shown");
    }
}
