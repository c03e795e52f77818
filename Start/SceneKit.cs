// The start's object building: what the editor would have saved in a scene or a prefab.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class SceneKit
{
	// A new object under parent (null: at the scene's root) with components of the given types.
	public static GameObject Go(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
			go.layer = parent.gameObject.layer;
		}
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// A new object under parent holding a T; gives the T.
	public static T Add<T>(string name, Transform parent) where T : Component
	{
		return Go(name, parent, typeof(T)).GetComponent<T>();
	}

	// Sets the layer (by name) of go and of everything under it.
	public static GameObject Layer(GameObject go, string layer)
	{
		int l = LayerMask.NameToLayer(layer);
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = l;
		return go;
	}

	public static GameObject Tag(GameObject go, string tag)
	{
		go.tag = tag;
		return go;
	}

	// Makes go an asset (a prefab: only copied by Instantiate); registered for Resources.Load when path is given.
	public static GameObject Prefab(GameObject go, string path = null)
	{
		if (path != null) EngineHost.RegisterResource(path, go);
		else EngineHost.Prefab(go);
		return go;
	}

	// A label whose text comes from the localization key, as LocalizeLabel sets it.
	public static UILabel Label(string name, Transform parent, string key = null)
	{
		UILabel label = Add<UILabel>(name, parent);
		if (key != null)
		{
			label.gameObject.AddComponent<LocalizeLabel>().Key = key;
			label.text = key;
		}
		return label;
	}

	public static UISprite Sprite(string name, Transform parent)
	{
		return Add<UISprite>(name, parent);
	}

	// What the editor saves for the game's script c: empty strings, arrays and lists and new plain objects where a
	// field is empty, and for each empty widget or object field (other than prefabs, art and panels) a child named
	// after the field holding that type, furnished as the widget needs and wired the same way.
	public static T Wire<T>(T c) where T : Component
	{
		Fill(c, c.transform, c);
		return c;
	}

	// A field of the component's own type is a link to another one, not a part of it.
	static void Fill(object o, Transform parent, Component owner)
	{
		for (Type t = o.GetType(); t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
				object v = f.GetValue(o);
				Type ft = f.FieldType;
				if (ft == typeof(string)) f.SetValue(o, v ?? "");
				else if (ft.IsArray) f.SetValue(o, v ?? Array.CreateInstance(ft.GetElementType(), 0));
				else if (typeof(IList).IsAssignableFrom(ft)) f.SetValue(o, v ?? Activator.CreateInstance(ft));
				else if (ft == typeof(GameObject) || ft == typeof(Transform) || typeof(Component).IsAssignableFrom(ft))
				{
					if ((UnityEngine.Object)v != null || f.Name.EndsWith("Prefab") || typeof(Gui.BasePanel).IsAssignableFrom(ft) || ft == typeof(UIAtlas) || ft.IsInstanceOfType(owner)) continue;
					GameObject go = Go(f.Name, parent);
					if (ft == typeof(GameObject) && (f.Name.EndsWith("Parent") || f.Name == "Grid")) Widget(go, typeof(UIGrid));
					f.SetValue(o, ft == typeof(GameObject) ? go : ft == typeof(Transform) ? go.transform : Widget(go, ft));
				}
				else if (ft.IsClass && ft.IsSerializable && ft.Assembly == typeof(Gui.BasePanel).Assembly && !typeof(Delegate).IsAssignableFrom(ft) && !typeof(UnityEngine.Object).IsAssignableFrom(ft))
				{
					if (v == null) f.SetValue(o, v = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(ft, true) : RuntimeHelpers.GetUninitializedObject(ft));
					Fill(v, Go(f.Name, parent).transform, owner);
				}
			}
		}
	}

	// A component of type t on go (a concrete one for an abstract type), with what it needs to work; the game's own
	// scripts are wired.
	public static Component Widget(GameObject go, Type t)
	{
		if (t == typeof(UITweener)) t = typeof(TweenAlpha);
		else if (t == typeof(Gui.Mono.BaseGrid)) t = typeof(Gui.Mono.CenteredGrid);
		else if (t == typeof(UIRect) || t == typeof(UIBasicSprite)) t = typeof(UISprite);
		bool tween = typeof(UITweener).IsAssignableFrom(t);
		if (tween || t == typeof(UIToggle) || t == typeof(UIEventTrigger) || t == typeof(UIButton) || t == typeof(UISlider))
		{
			if (go.GetComponent<UIWidget>() == null) go.AddComponent<UISprite>();
			if (!tween && go.GetComponent<Collider2D>() == null) go.AddComponent<BoxCollider2D>();
		}
		if (t == typeof(UIScrollView) && go.GetComponent<UIPanel>() == null) go.AddComponent<UIPanel>();
		if (t == typeof(UIGrid) && go.GetComponent<UIWidget>() == null) go.AddComponent<UIWidget>();
		Component c = go.GetComponent(t) ?? go.AddComponent(t);
		if (c is UITweener tweener)
		{
			tweener.duration = 0.2f;
			tweener.enabled = false;
		}
		else if (c is UIButton) Widget(Go("Tween", go.transform), typeof(TweenScale));
		else if (c is UIProgressBar bar)
		{
			bar.backgroundWidget = Sprite("Background", go.transform);
			bar.foregroundWidget = Sprite("Foreground", go.transform);
			bar.thumb = Go("Thumb", go.transform).transform;
		}
		else if (c is UIInput input) input.label = Label("Label", go.transform);
		else if (t.Namespace != null || !t.Name.StartsWith("UI")) Fill(c, go.transform, c);
		return c;
	}
}
