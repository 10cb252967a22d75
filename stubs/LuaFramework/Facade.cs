// Stand-in for LuaFramework: AppFacade/Facade (managers by name on "GameManager"), Controller, IView, IMessage, Message.
using System.Collections.Generic;
using UnityEngine;

public interface IMessage
{
    string Name { get; }
    object Body { get; }
}

public class Message : IMessage
{
    public Message(string name, object body)
    {
        Name = name;
        Body = body;
    }

    public string Name { get; private set; }

    public object Body { get; private set; }
}

public interface IView
{
    void OnMessage(IMessage message);
}

public class Controller
{
    private static readonly Controller m_Instance = new Controller();
    private readonly Dictionary<string, List<IView>> m_ViewCommands = new Dictionary<string, List<IView>>();

    static Controller()
    {
        // LuaFramework has no Engine.Resetting hook; in this stub every view registration is
        // dropped when it fires.
        Engine.Resetting += () => m_Instance.m_ViewCommands.Clear();
    }

    public static Controller Instance
    {
        get { return m_Instance; }
    }

    public void RegisterViewCommand(IView view, params string[] commandNames)
    {
        foreach (string commandName in commandNames)
        {
            List<IView> views;
            if (!m_ViewCommands.TryGetValue(commandName, out views))
            {
                views = new List<IView>();
                m_ViewCommands[commandName] = views;
            }
            if (!views.Contains(view))
            {
                views.Add(view);
            }
        }
    }

    internal void ExecuteCommand(IMessage message)
    {
        List<IView> views;
        if (!m_ViewCommands.TryGetValue(message.Name, out views))
        {
            return;
        }
        foreach (IView view in views.ToArray())
        {
            view.OnMessage(message);
        }
    }
}

public class Facade
{
    private readonly Dictionary<string, Component> m_Managers = new Dictionary<string, Component>();

    public T AddManager<T>(string typeName) where T : Component
    {
        Component manager;
        if (m_Managers.TryGetValue(typeName, out manager))
        {
            return (T)manager;
        }
        T newManager = GameObject.Find("GameManager").AddComponent<T>();
        m_Managers.Add(typeName, newManager);
        return newManager;
    }

    public T GetManager<T>(string typeName) where T : class
    {
        Component manager;
        m_Managers.TryGetValue(typeName, out manager);
        return manager as T;
    }

    public void SendMessageCommand(string message, object body = null)
    {
        Controller.Instance.ExecuteCommand(new Message(message, body));
    }
}

public class AppFacade : Facade
{
    private static AppFacade m_Instance;

    static AppFacade()
    {
        // This reset is not in LuaFramework either: after it, the next Instance read builds a
        // fresh facade with an empty manager table.
        Engine.Resetting += () => m_Instance = null;
    }

    public static AppFacade Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new AppFacade();
            }
            return m_Instance;
        }
    }
}
