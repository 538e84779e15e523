// Stand-in for QFramework (architecture part): Architecture<T> holding models and utilities, AbstractModel, the ICan* rules and their extension methods.
using System;
using System.Collections.Generic;

namespace QFramework
{
    public interface IArchitecture
    {
        T GetModel<T>() where T : class, IModel;

        T GetUtility<T>() where T : class, IUtility;
    }

    /// <summary>
    /// One instance per game, made on the first read of Interface: Init registers the models and
    /// utilities, then every registered model is initialised once, in registration order (models
    /// are registered only from Init).
    /// </summary>
    public abstract class Architecture<T> : IArchitecture where T : Architecture<T>, new()
    {
        private static T _architecture;

        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly List<IModel> _models = new List<IModel>();

        public static IArchitecture Interface
        {
            get
            {
                if (_architecture == null)
                {
                    MakeSureArchitecture();
                }
                return _architecture;
            }
        }

        private static void MakeSureArchitecture()
        {
            var architecture = new T();
            // Set before the models start, so their OnInit can already reach the other models.
            _architecture = architecture;
            architecture.Init();
            foreach (var model in architecture._models)
            {
                model.Init();
            }
        }

        protected abstract void Init();

        public void RegisterModel<TModel>(TModel model) where TModel : IModel
        {
            model.SetArchitecture(this);
            _instances[typeof(TModel)] = model;
            _models.Add(model);
        }

        public void RegisterUtility<TUtility>(TUtility utility) where TUtility : IUtility
        {
            _instances[typeof(TUtility)] = utility;
        }

        public TModel GetModel<TModel>() where TModel : class, IModel
        {
            return Get<TModel>();
        }

        public TUtility GetUtility<TUtility>() where TUtility : class, IUtility
        {
            return Get<TUtility>();
        }

        private TItem Get<TItem>() where TItem : class
        {
            object instance;
            if (_instances.TryGetValue(typeof(TItem), out instance))
            {
                return instance as TItem;
            }
            return null;
        }
    }

    public interface IUtility
    {
    }

    public interface IController : IBelongToArchitecture, ICanSendCommand, ICanGetSystem, ICanGetModel,
        ICanRegisterEvent, ICanSendQuery, ICanGetUtility
    {
    }

    public interface ICanGetModel : IBelongToArchitecture
    {
    }

    public interface ICanGetSystem : IBelongToArchitecture
    {
    }

    public interface ICanGetUtility : IBelongToArchitecture
    {
    }

    public interface ICanSendEvent : IBelongToArchitecture
    {
    }

    public interface ICanSendCommand : IBelongToArchitecture
    {
    }

    public interface ICanSendQuery : IBelongToArchitecture
    {
    }

    public interface ICanRegisterEvent : IBelongToArchitecture
    {
    }

    /// <summary>
    /// Base of the game's models: keeps the architecture it was registered in and turns the
    /// architecture's Init call into OnInit.
    /// </summary>
    public abstract class AbstractModel : IModel
    {
        private IArchitecture _architecture;

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return _architecture;
        }

        void ICanSetArchitecture.SetArchitecture(IArchitecture architecture)
        {
            _architecture = architecture;
        }

        void IModel.Init()
        {
            OnInit();
        }

        protected abstract void OnInit();
    }
}

// The extension classes sit in the global namespace: many of the game's files call this.GetModel<T>()
// and this.GetUtility<T>() without a using of QFramework.
public static class CanGetModelExtension
{
    public static T GetModel<T>(this QFramework.ICanGetModel self) where T : class, QFramework.IModel
    {
        return self.GetArchitecture().GetModel<T>();
    }
}

public static class CanGetUtilityExtension
{
    public static T GetUtility<T>(this QFramework.ICanGetUtility self) where T : class, QFramework.IUtility
    {
        return self.GetArchitecture().GetUtility<T>();
    }
}
