using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene as the editor wired it: a main camera carrying the game controller, and
/// every public field and array element of spawnBlocks filled. Art and sound are blank named
/// placeholders. The host and the tests build it the same way.
/// </summary>
public class Scene
{
	public const float FrameTime = 1f / 30;
	public readonly spawnBlocks game;

	public Scene()
	{
		Engine.Reset();
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		CharacterController controller = cameraObject.AddComponent<CharacterController>();
		game = cameraObject.AddComponent<spawnBlocks>();
		game.controller = controller;
		game.target = new GameObject("target").transform;
		game.fireWorks = Prefab("fireWorks");
		for (int i = 0; i < game.colorFireWorks.Length; i++)
		{
			game.colorFireWorks[i] = Prefab("colorFireWorks" + i);
		}
		for (int i = 0; i < game.panels.Length; i++)
		{
			game.panels[i] = new GameObject(i < 8 ? ((PanelType)i).ToString() : "panel" + i);
		}
		foreach (FieldInfo field in typeof(spawnBlocks).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
		{
			if (field.FieldType.IsArray)
			{
				Array array = (Array)field.GetValue(game);
				for (int i = 0; i < array.Length; i++)
				{
					if (array.GetValue(i) == null)
					{
						array.SetValue(Make(field.FieldType.GetElementType(), field.Name + i), i);
					}
				}
			}
			else if (field.GetValue(game) == null)
			{
				field.SetValue(game, Make(field.FieldType, field.Name));
			}
		}
	}

	private static GameObject Prefab(string name)
	{
		GameObject prefab = Engine.Prefab(name);
		prefab.AddComponent<HitEmitterScript>();
		return prefab;
	}

	/// <summary>
	/// A placeholder asset, or a control on a GameObject of its own.
	/// </summary>
	private static object Make(Type type, string name)
	{
		if (!typeof(Component).IsAssignableFrom(type))
		{
			return Activator.CreateInstance(type, name);
		}
		GameObject go = new GameObject(name);
		MethodInfo add = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type);
		return add.Invoke(go, null);
	}

	/// <summary>
	/// Runs frames for the given game time; touches go into the first frame.
	/// </summary>
	public void Run(float seconds, params Vector2[] touches)
	{
		Engine.Step(FrameTime, touches);
		for (float t = FrameTime; t < seconds - FrameTime / 2; t += FrameTime)
		{
			Engine.Step(FrameTime);
		}
	}

	public GameObject[] Cubes
	{
		get { return Engine.Objects.Where(g => g.GetComponent<BoxCollider>() != null).ToArray(); }
	}

	/// <summary>
	/// The screen point where the cube of that grid index appears.
	/// </summary>
	public Vector2 ScreenPointOf(int index)
	{
		GameObject cube = Cubes.First(c => c.name == index.ToString());
		Vector3 point = Camera.main.WorldToScreenPoint(cube.transform.position);
		return new Vector2(point.x, point.y);
	}
}
