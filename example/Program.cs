// The program's start: plays the engine's part. Builds the scenes, then reads one command a line from
// standard input, running a frame after each:
//   frames N | key NAME | mouse X Y | open OBJ | close OBJ | click OBJ METHOD [ARG] |
//   set OBJ|Application|Social MEMBER[.MEMBER...] VALUE | show [OBJ]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        string data = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        Application.temporaryCachePath = Path.Combine(data, "cache");
        // A player's working folder is its data folder, where screenshots land.
        Directory.SetCurrentDirectory(data);
        foreach (string sample in new[] { "track.seq", "track.seb" })
            if (!File.Exists(sample))
                File.Copy(Path.Combine(AppContext.BaseDirectory, sample), sample);

        using CatalogueServer server = new CatalogueServer(Path.Combine(data, "catalogue"));
        CreatorLibrary.lihServer = server.Url;
        Scenes.BuildAll("track.seq");
        Frame.Run(1);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line);
            int frames = 1;
            try
            {
                frames = Execute(line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is MissingMethodException)
            {
                Console.WriteLine("cannot read " + line + ": " + e.Message);
            }
            Frame.Run(frames);
        }
    }

    /// <summary>Runs one command and returns how many frames follow it.</summary>
    static int Execute(string[] words)
    {
        string command = words[0];
        if (command == "frames" && words.Length == 2 && int.TryParse(words[1], out int frames))
            return frames;
        if (command == "key" && words.Length == 2)
            Frame.PressKey(Enum.Parse<KeyCode>(words[1]));
        else if (command == "mouse" && words.Length == 3)
            Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
        else if (command == "show")
            Show(words.Length > 1 ? Find(words[1]) : null, words.Length > 1);
        else if (words.Length < 2)
            Console.WriteLine("unknown command: " + string.Join(' ', words));
        else if (Find(words[1]) is not GameObject go)
        {
            if (command == "set" && words.Length == 4 && Hosts.TryGetValue(words[1], out Type host))
                Set(new object[] { host }, words[2], words[3], words[1]);
            else
                Console.WriteLine("no object " + words[1]);
        }
        else if (command == "open" || command == "close")
            go.SetActive(command == "open");
        else if (command == "click" && words.Length >= 3)
            Click(go, words[2], words.Length > 3 ? words[3] : null);
        else if (command == "set" && words.Length == 4)
            Set(go.GetComponents<Component>(), words[2], words[3], go.name);
        else
            Console.WriteLine("unknown command: " + string.Join(' ', words));
        return 1;
    }

    /// <summary>The stand-ins whose static members hold the host's settings.</summary>
    static readonly Dictionary<string, Type> Hosts = new Dictionary<string, Type> { ["Application"] = typeof(Application), ["Social"] = typeof(Social) };

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>An object by name, an active one first; the tests find objects the same way.</summary>
    public static GameObject Find(string name)
    {
        return Frame.Objects.Where(o => o.name == name).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault();
    }

    /// <summary>What a UI button or the phone's native side does: SendMessage with the text made into the method's parameter.</summary>
    static void Click(GameObject go, string method, string arg)
    {
        MethodInfo m = go.GetComponents<Component>().Select(c => UnityEngine.Object.FindMethod(c.GetType(), method)).FirstOrDefault(x => x != null);
        if (m == null)
        {
            Console.WriteLine("no method " + method + " on " + go.name);
            return;
        }
        ParameterInfo[] parameters = m.GetParameters();
        go.SendMessage(method, parameters.Length == 1 && arg != null ? Convert(arg, parameters[0].ParameterType) : null);
    }

    /// <summary>Sets a field or property of the first of the targets (components, or a static class) that has the path's first name, following a dotted path; a dictionary takes the last name as its key.</summary>
    static void Set(IEnumerable<object> targets, string path, string text, string owner)
    {
        string[] names = path.Split('.');
        object target = targets.FirstOrDefault(t => Member(t, names[0]) != null);
        for (int i = 0; i < names.Length - 1 && target != null; i++)
            target = Member(target, names[i]) is MemberInfo member ? Get(target, member) : null;
        string last = names[names.Length - 1];
        if (target is IDictionary dictionary)
            dictionary[last] = Guess(text);
        else if (target != null && Member(target, last) is FieldInfo field)
            field.SetValue(Instance(target), Convert(text, field.FieldType));
        else if (target != null && Member(target, last) is PropertyInfo property)
            property.SetValue(Instance(target), Convert(text, property.PropertyType));
        else
            Console.WriteLine("no member " + path + " on " + owner);
    }

    /// <summary>A public member of the object, or a static one where the target is a class.</summary>
    static MemberInfo Member(object target, string name)
    {
        BindingFlags flags = BindingFlags.Public | (target is Type ? BindingFlags.Static : BindingFlags.Instance);
        return (target as Type ?? target.GetType()).GetMember(name, flags).FirstOrDefault(m => m is FieldInfo || m is PropertyInfo);
    }

    static object Instance(object target)
    {
        return target is Type ? null : target;
    }

    static object Get(object target, MemberInfo member)
    {
        return member is FieldInfo f ? f.GetValue(Instance(target)) : ((PropertyInfo)member).GetValue(Instance(target));
    }

    /// <summary>A number, bool, enum, text, list (comma-separated) or a type built from one text.</summary>
    static object Convert(string text, Type type)
    {
        if (type == typeof(string) || type == typeof(object))
            return text;
        if (type.IsEnum)
            return Enum.Parse(type, text, true);
        if (type.IsArray)
        {
            string[] items = text.Split(',');
            Array array = Array.CreateInstance(type.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++)
                array.SetValue(Convert(items[i], type.GetElementType()), i);
            return array;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            IList list = (IList)Activator.CreateInstance(type);
            foreach (string item in text.Split(','))
                list.Add(Convert(item, type.GetGenericArguments()[0]));
            return list;
        }
        if (typeof(IConvertible).IsAssignableFrom(type))
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        return Activator.CreateInstance(type, text);
    }

    /// <summary>A value for a dictionary of objects: "quoted" text stays text, else a bool, an int, a float or text.</summary>
    static object Guess(string text)
    {
        if (text.Length >= 2 && text.StartsWith('"') && text.EndsWith('"'))
            return text.Substring(1, text.Length - 2);
        if (bool.TryParse(text, out bool b))
            return b;
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
            return i;
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
            return f;
        return text;
    }

    /// <summary>Prints each active object under the given one (all when none), with its text, sprite, sounds and handed-on values.</summary>
    static void Show(GameObject root, bool named)
    {
        if (named && root == null)
        {
            Console.WriteLine("no such object");
            return;
        }
        IEnumerable<GameObject> roots = named ? new[] { root } : Frame.Objects.Where(o => o.transform.parent == null);
        foreach (GameObject go in roots)
            Show(go, 0);
    }

    static void Show(GameObject go, int depth)
    {
        if (!go.activeInHierarchy)
            return;
        string line = new string(' ', depth * 2) + go.name;
        Text text = go.GetComponent<Text>();
        if (text != null)
            line += ": \"" + text.text.Replace("\n", "\\n") + "\"";
        Image image = go.GetComponent<Image>();
        if (image != null && image.sprite != null)
            line += " [" + image.sprite.name + "]";
        foreach (AudioSource audio in go.GetComponents<AudioSource>())
            line += " " + (audio.clip?.name ?? "no clip") + " volume " + audio.volume.ToString("0.###", CultureInfo.InvariantCulture) + (audio.isPlaying ? " playing" : "");
        Console.WriteLine(line);
        LoadSceneHelper helper = go.GetComponent<LoadSceneHelper>();
        if (helper != null)
            foreach (KeyValuePair<string, object> entry in helper.Data)
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}{1} = {2}", new string(' ', depth * 2 + 2), entry.Key, entry.Value).Replace("\n", "\\n"));
        foreach (Transform child in go.transform.children)
            Show(child.gameObject, depth + 1);
    }
}
