/*
 * Reads commands from standard input, one per line, and plays them against a single scene. Each
 * command is applied to the spawnBlocks game, the frame loop is run for a short settle time, and
 * then the visible state is printed. Main builds the scene, runs and prints it once, then loops
 * until Application.hasQuit is set or input ends. Do parses the first word and dispatches it;
 * Press and Invoke call public spawnBlocks methods by name through reflection, and exceptions
 * thrown inside those methods join Engine.exceptions next to the ones from frame callbacks. Print
 * empties the audio played lists and that exception list, so each printout shows only what
 * happened since the last one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: builds the scene, runs the frames, and turns each typed line into a touch,
/// a button press, a slider or joystick move, or a wait; then prints the state.
/// </summary>
public static class Program
{
	/// <summary>
	/// Game seconds run after each applied command: Run(.3) steps one frame, then keeps stepping
	/// while t &lt; 0.3 − 1/60, which gives 9 frames of 1/30 s, so coroutines with short waits can
	/// finish before the state is printed.
	/// </summary>
	private const float Settle = .3f;
	private static Scene scene;
	private static spawnBlocks game;

	public static void Main()
	{
		// With the invariant culture, the numbers Print formats, including Vector3.ToString, use
		// '.' as the decimal separator whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		scene = new Scene();
		game = scene.game;
		scene.Run(Settle);
		Print();
		while (!Application.hasQuit)
		{
			// The prompt is written only for an interactive console, so piped output holds just
			// the printed states.
			if (!Console.IsInputRedirected)
			{
				Console.Write("> ");
			}
			string line = Console.ReadLine();
			// End of input quits through Application.Quit, so behaviours get OnApplicationQuit
			// before the loop exits.
			if (line == null)
			{
				Application.Quit();
				break;
			}
			// Split(' ', 2) keeps everything after the first word as one string, which "type"
			// needs whole, inner spaces included; Print runs only when Do returns true.
			if (line.Trim().Length > 0 && Do(line.Trim().Split(' ', 2)))
			{
				Print();
			}
		}
	}

	private static bool Do(string[] words)
	{
		string rest = words.Length > 1 ? words[1] : string.Empty;
		string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			// Commands that run their own frames (touch, cube, press, wait) return directly, and
			// the rest break out to the shared settle run below. A missing argument raises
			// IndexOutOfRangeException and a malformed number raises FormatException, and the
			// catch below turns either into an error line.
			switch (words[0])
			{
				case "touch":
					scene.Run(Settle, new Vector2(Number(args[0]), Number(args[1])));
					return true;
				case "cube":
					// The touch goes to the screen point where the cube named N projects now; when
					// no such cube exists, First throws InvalidOperationException, which is caught
					// below.
					scene.Run(Settle, scene.ScreenPointOf(int.Parse(args[0])));
					return true;
				case "press":
					return Press(args);
				case "type":
					game.user.text = rest;
					break;
				case "slide":
					// The music slider is the BGAudio entry and any other name picks SoundFX. The
					// value is stored first and the handler is then called with it, as a UI slider
					// event would do.
					int slider = (int)(args[0] == "music" ? Levels.BGAudio : Levels.SoundFX);
					game.sliders[slider].value = Number(args[1]);
					Invoke(args[0] == "music" ? "ChangeBackGroundLevel" : "ChangeSoundLevel", game.sliders[slider].value);
					break;
				case "stick":
					(args[0] == "left" ? game.leftJoystick : game.rightJoystick).JoystickAxis = new Vector2(Number(args[1]), Number(args[2]));
					break;
				case "wait":
					scene.Run(Number(args[0]));
					return true;
				case "quit":
					Application.Quit();
					break;
				default:
					Console.WriteLine("error: unknown word " + words[0]);
					return false;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is InvalidOperationException)
		{
			Console.WriteLine("error: " + e.Message);
			return false;
		}
		scene.Run(Settle);
		return true;
	}

	private static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A button press: the public method of spawnBlocks, with the button's int or bool argument.
	/// </summary>
	private static bool Press(string[] args)
	{
		MethodInfo method = typeof(spawnBlocks).GetMethod(args[0], BindingFlags.Instance | BindingFlags.Public);
		// The word count after the name must equal the parameter count. For example, a method with
		// one int parameter needs exactly one more word, which Convert.ChangeType turns into that
		// int; "true" or "false" converts for a bool parameter.
		if (method == null || method.GetParameters().Length != args.Length - 1)
		{
			Console.WriteLine("error: spawnBlocks has no button " + string.Join(" ", args));
			return false;
		}
		object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		Invoke(args[0], values);
		scene.Run(Settle);
		return true;
	}

	private static void Invoke(string name, params object[] values)
	{
		try
		{
			// An exception thrown by the game method arrives wrapped in TargetInvocationException;
			// the inner one is kept so that Print lists it like a frame error.
			typeof(spawnBlocks).GetMethod(name).Invoke(game, values);
		}
		catch (TargetInvocationException e)
		{
			Engine.exceptions.Add(e.InnerException);
		}
	}

	private static void Print()
	{
		Func<PanelType, bool> shown = p => game.panels[(int)p].activeSelf;
		Console.WriteLine("panels: " + string.Join(" ", Enum.GetValues<PanelType>().Where(shown)));
		Console.WriteLine("lives {0} | timer {1} | coins {2}", game.lives.text, game.timer.text, game.coins.text);
		// The score line appears only while neither the intro nor the settings panel is shown and
		// a score text has been set.
		if (!shown(PanelType.Intro) && !shown(PanelType.Settings) && game.lblScore.text.Length > 0)
		{
			Console.WriteLine("{0} | {1} | bar {2:0.000} | stars lit {3}", game.lblScore.text, game.lblLevel.text, game.sliders[(int)Levels.ScoreBar].value, new[] { game.star1, game.star2, game.star3 }.Count(s => s.enabled));
			if (game.lblGameOver.enabled)
			{
				Console.WriteLine("game over text: " + game.lblGameOver.text + (game.highScoreText.enabled ? " | " + Flat(game.highScoreText.text) : string.Empty));
			}
			// Each active power-up button prints its 1-based position, the text of
			// specialIndexFields at the same index, and "+" when its sprite is plusButton; for
			// example, the third button with text 2 prints "3:2".
			string[] powers = game.gameButtons.Select((b, i) => b.gameObject.activeSelf ? (i + 1) + ":" + game.specialIndexFields[i].text + (b.image.sprite == game.plusButton ? "+" : string.Empty) : null).Where(p => p != null).ToArray();
			if (powers.Length > 0)
			{
				Console.WriteLine("power-ups: " + string.Join(" ", powers));
			}
		}
		if (shown(PanelType.Options))
		{
			Console.WriteLine("restart: {0} | stars {1}", Flat(game.lblRestartText.text), game.restartStars.Count(s => s.enabled));
		}
		if (shown(PanelType.Info))
		{
			Console.WriteLine("info: " + game.infoText.text.Split('\n')[0]);
		}
		if (shown(PanelType.Purchase))
		{
			Console.WriteLine("shop: {0} | {1}", string.Join(" / ", game.optionsText.Where(t => t.enabled).Select(t => t.text)), game.purchaseField.text);
		}
		if (shown(PanelType.Settings))
		{
			Console.WriteLine("settings: music {0} {1} vol {2} | sound {3} vol {4}", game.bgAudio.enabled ? "on" : "off", game.clipInputField.text, game.bgAudio.volume, game.clipPlayer.enabled ? "on" : "off", game.clipPlayer.volume);
		}
		if (shown(PanelType.MainMenu))
		{
			// Substring(6) drops the first six characters of each level button's text. Button i
			// counts stars 3i to 3i+2, so button 1 counts stars 3, 4 and 5.
			IEnumerable<string> levels = game.levelButtons.Select((b, i) => game.buttonTexts[i].text.Substring(6) + (b.enabled ? ":" + game.stars.Skip(i * 3).Take(3).Count(s => s.enabled) + "*" : ":locked"));
			Console.WriteLine("menu: {0}{1}{2}", game.backButton.gameObject.activeSelf ? "< " : string.Empty, string.Join(" ", levels), game.nextButton.gameObject.activeSelf ? " >" : string.Empty);
		}
		GameObject[] cubes = scene.Cubes;
		if (cubes.Length > 0)
		{
			// Up to 200 cubes, each colour lists its cubes' grid indices, as a player would see them.
			Console.WriteLine("cubes: {0} left", cubes.Length);
			foreach (IGrouping<string, GameObject> colour in cubes.GroupBy(c => c.tag).OrderBy(g => g.Key))
			{
				Console.WriteLine("  {0} {1}{2}", colour.Key, colour.Count(), cubes.Length > 200 ? string.Empty : ": " + string.Join(" ", colour.Select(c => int.Parse(c.name)).OrderBy(n => n)));
			}
		}
		// Prefabs are kept outside the live list, so only Instantiate clones carrying
		// HitEmitterScript appear here, grouped by name; two clones of fireWorks print
		// "fireWorks(Clone) x2".
		List<string> effects = Engine.Objects.Where(g => g.GetComponent<HitEmitterScript>() != null).GroupBy(g => g.name).OrderBy(g => g.Key).Select(g => g.Key + " x" + g.Count()).ToList();
		if (effects.Count > 0)
		{
			Console.WriteLine("effects: " + string.Join(", ", effects));
		}
		Console.WriteLine("camera: {0} fov {1:0.#} | status: {2}", Camera.main.transform.position, Camera.main.fieldOfView, Flat(spawnBlocks.errorMsg));
		List<string> played = game.bgAudio.played.Concat(game.clipPlayer.played).ToList();
		if (played.Count > 0)
		{
			Console.WriteLine("played: " + string.Join(" ", played));
		}
		game.bgAudio.played.Clear();
		game.clipPlayer.played.Clear();
		foreach (Exception e in Engine.exceptions)
		{
			Console.WriteLine("exception: {0}: {1}", e.GetType().Name, e.Message);
		}
		Engine.exceptions.Clear();
		Console.WriteLine();
	}

	private static string Flat(string text)
	{
		return text.Replace("\n", " ");
	}
}
