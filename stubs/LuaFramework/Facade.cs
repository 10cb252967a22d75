// Stand-in for LuaFramework: AppFacade/Facade (managers by name on "GameManager"), Controller, IView, IMessage, Message.
using System.Collections.Generic;
using UnityEngine;

public interface IMessage
{
    string Name { get; }
    object Body { get; set; }
}

public class Message : IMessage
{
    public Message(string name, object body = null) { Name = name; Body = body; }
    public string Name { get; private set; }
    public object Body { get; set; }
}

public interface IView
{
    void OnMessage(IMessage message);
}

public class Controller
{
    static Controller _instance;
    static Controller() { Engine.Resetting += () => _instance = null; }
    public static Controller Instance { get { return _instance ?? (_instance = new Controller()); } }

    readonly Dictionary<string, List<IView>> m_viewCmdMap = new Dictionary<string, List<IView>>();

    public void RegisterViewCommand(IView view, params string[] commandNames)
    {
        foreach (string name in commandNames)
        {
            if (!m_viewCmdMap.TryGetValue(name, out var views)) m_viewCmdMap[name] = views = new List<IView>();
            if (!views.Contains(view)) views.Add(view);
        }
    }

    public void ExecuteCommand(IMessage note)
    {
        if (m_viewCmdMap.TryGetValue(note.Name, out var views))
            foreach (IView view in views.ToArray()) view.OnMessage(note);
    }
}

public class Facade
{
    readonly Dictionary<string, Component> m_Managers = new Dictionary<string, Component>();

    public T AddManager<T>(string typeName) where T : Component
    {
        if (m_Managers.TryGetValue(typeName, out var c)) return (T)c;
        T m = GameObject.Find("GameManager").AddComponent<T>();
        m_Managers.Add(typeName, m);
        return m;
    }

    public T GetManager<T>(string typeName) where T : class
    {
        m_Managers.TryGetValue(typeName, out var c);
        return c as T;
    }

    public void SendMessageCommand(string message, object body = null)
    {
        Controller.Instance.ExecuteCommand(new Message(message, body));
    }
}

public class AppFacade : Facade
{
    static AppFacade _instance;
    static AppFacade() { Engine.Resetting += () => _instance = null; }
    public static AppFacade Instance { get { return _instance ?? (_instance = new AppFacade()); } }
}
