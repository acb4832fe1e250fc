// Stand-in for Unity's persistent (inspector-wired) UnityEvent listeners and serialized object lists, read from view files and kept through Instantiate.
//   <Component type="UnityEngine.UI.Button"><Listener event="onClick" target="Path/To/Object" type="ZFController" method="Close" arg="..."/></Component>
// target: path below the prefab root ("." = root); absent = the first live object of that type, found at call time (another prefab's singleton).
// arg: absent = the event's own value when the method takes one (dynamic), else none; "ref:Path" = object at that path; other text = constant.
// event may also name a delegate field (Action<T>), or a path through fields and list items ("triggers.0.callback"). A list of [Serializable] objects: <Field name="Points"><Item Text="a" Position="1,2"/></Field>.
// A render texture asset: <Field name="targetTexture" renderTexture="800,800"/>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Listeners
    {
        sealed class Spec { public string ev, target, type, method, arg; }
        static readonly ConditionalWeakTable<Component, List<Spec>> specs = new ConditionalWeakTable<Component, List<Spec>>();

        internal static void Read(Component comp, XElement c)
        {
            var l = c.Elements("Listener").Select(x => new Spec { ev = (string)x.Attribute("event"), target = (string)x.Attribute("target"), type = (string)x.Attribute("type"), method = (string)x.Attribute("method"), arg = (string)x.Attribute("arg") }).ToList();
            if (l.Count > 0) specs.AddOrUpdate(comp, l);
            foreach (var f in c.Elements("Field").Where(x => x.Attribute("renderTexture") != null))
            {
                var wh = ((string)f.Attribute("renderTexture")).Split(',');
                comp.GetType().GetProperty((string)f.Attribute("name")).SetValue(comp, new RenderTexture(int.Parse(wh[0]), int.Parse(wh[1]), 24));
            }
            foreach (var f in c.Elements("Field").Where(x => x.Elements("Item").Any()))
            {
                var fi = comp.GetType().GetField((string)f.Attribute("name"));
                var list = (IList)Activator.CreateInstance(fi.FieldType);
                var et = fi.FieldType.GetGenericArguments()[0];
                foreach (var i in f.Elements("Item"))
                {
                    var o = Activator.CreateInstance(et);
                    foreach (var a in i.Attributes()) et.GetField(a.Name.LocalName).SetValue(o, View.Parse(a.Value, et.GetField(a.Name.LocalName).FieldType));
                    list.Add(o);
                }
                fi.SetValue(comp, list);
            }
        }

        internal static void Bind(Dictionary<object, object> map, GameObject root)
        {
            foreach (var kv in map)
                if (kv.Key is Component src && specs.TryGetValue(src, out var l))
                {
                    var dst = (Component)kv.Value;
                    specs.AddOrUpdate(dst, l);
                    foreach (var s in l) Add(dst, s, root);
                }
        }

        static void Add(Component comp, Spec s, GameObject root)
        {
            var df = comp.GetType().GetField(s.ev);
            var ev = s.ev.Split('.').Aggregate((object)comp, (o, n) => o is IList li ? li[int.Parse(n)] : o.GetType().GetProperty(n)?.GetValue(o) ?? o.GetType().GetField(n)?.GetValue(o));
            var t = s.type == "GameObject" ? typeof(GameObject) : View.FindType(s.type);
            var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(x => x.Name == s.method).OrderByDescending(x => x.GetParameters().Length).First(x => x.GetParameters().Length <= 1);
            var pt = m.GetParameters().FirstOrDefault()?.ParameterType;
            Action<object> call = v =>
            {
                Object target = s.target == null ? Object.FindObjectOfType(t) : (Object)View.Ref(root, s.target, t);
                if (!target) return;
                object a = pt == null ? null : s.arg == null ? v : s.arg.StartsWith("ref:") ? View.Ref(root, s.arg.Substring(4), pt) : View.Parse(s.arg, pt);
                try { m.Invoke(target, pt == null ? null : new[] { a }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            };
            if (df != null && typeof(Delegate).IsAssignableFrom(df.FieldType))
            {
                var fn = typeof(Listeners).GetMethod(nameof(ActionOf), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(df.FieldType.GetGenericArguments());
                df.SetValue(comp, Delegate.Combine((Delegate)ev, (Delegate)fn.Invoke(null, new object[] { call })));
                return;
            }
            var et = ev.GetType();
            while (!et.IsGenericType && et.BaseType != typeof(UnityEventBase)) et = et.BaseType;
            Delegate d = et.IsGenericType
                ? (Delegate)typeof(Listeners).GetMethod(nameof(UnityActionOf), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(et.GetGenericArguments()).Invoke(null, new object[] { call })
                : new UnityAction(() => call(null));
            ev.GetType().GetMethod("AddListener").Invoke(ev, new object[] { d });
        }

        static UnityAction<T> UnityActionOf<T>(Action<object> call) => v => call(v);
        static Action<T> ActionOf<T>(Action<object> call) => v => call(v);
    }
}
