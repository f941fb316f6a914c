// Stand-in for Zenject: a container with the bindings the installer uses (instances, types, new
// prefabs, ids, single or one per Resolve), field injection through [Inject], and a SceneContext that
// runs its installers and injects the scene's objects before their Awake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    public class InjectAttribute : Attribute
    {
        public object Id;
    }

    public class BindInfo
    {
        internal readonly DiContainer container;
        internal Type concrete;
        internal object instance;
        internal Component prefab;
        internal Transform parent;
        internal bool single;
        internal object id;

        internal BindInfo(DiContainer container, Type type)
        {
            this.container = container;
            concrete = type;
        }

        public BindInfo WithId(object bindingId)
        {
            id = bindingId;
            return this;
        }

        public BindInfo To<T>()
        {
            concrete = typeof(T);
            return this;
        }

        public BindInfo FromInstance(object obj)
        {
            instance = obj;
            return this;
        }

        public BindInfo FromComponentInNewPrefab(UnityEngine.Object prefabObject)
        {
            prefab = (Component)prefabObject;
            return this;
        }

        public BindInfo UnderTransform(Transform t)
        {
            parent = t;
            return this;
        }

        public BindInfo AsSingle()
        {
            single = true;
            return this;
        }

        internal object Get()
        {
            if (instance != null)
            {
                return instance;
            }
            object result;
            if (prefab != null)
            {
                var go = prefab.gameObject;
                // As Zenject does: the copy is made inactive, injected, then woken.
                bool active = go.activeSelf;
                go.SetActive(false);
                var copy = UnityEngine.Object.Instantiate(go, parent);
                go.SetActive(active);
                foreach (var component in copy.AllComponents().ToList())
                {
                    container.Inject(component);
                }
                copy.SetActive(active);
                result = copy.AllComponents().First(x => concrete.IsInstanceOfType(x));
            }
            else
            {
                result = Activator.CreateInstance(concrete);
                container.Inject(result);
            }
            if (single)
            {
                instance = result;
            }
            return result;
        }
    }

    public class DiContainer
    {
        private readonly List<(Type type, BindInfo info)> _bindings = new List<(Type, BindInfo)>();

        public DiContainer()
        {
            Bind<DiContainer>().FromInstance(this);
        }

        public BindInfo Bind<T>()
        {
            var info = new BindInfo(this, typeof(T));
            _bindings.Add((typeof(T), info));
            return info;
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T), null);
        }

        public object Resolve(Type type, object id)
        {
            // When several bindings match, the last one added wins here, while Zenject throws when
            // more than one binding matches a single Resolve.
            var found = _bindings.LastOrDefault(b => b.type == type && Equals(b.info.id, id));
            if (found.info == null)
            {
                // The stub throws InvalidOperationException, where Zenject throws a
                // ZenjectException.
                throw new InvalidOperationException("Unable to resolve " + type.Name + (id == null ? "" : " with id " + id));
            }
            return found.info.Get();
        }

        public void Inject(object obj)
        {
            // The stub fills only fields, walking up the base types; Zenject also injects [Inject]
            // properties and methods.
            for (var t = obj.GetType(); t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var inject = f.GetCustomAttribute<InjectAttribute>();
                    if (inject != null)
                    {
                        f.SetValue(obj, Resolve(f.FieldType, inject.Id));
                    }
                }
            }
        }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }

        public abstract void InstallBindings();
    }

    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        private void Awake()
        {
            var container = new DiContainer();
            Installers.ForEach(i => i.Install(container));
            foreach (var go in Engine.SceneObjects().Where(g => !g._isAsset && g.transform.parent == null))
            {
                go.AllComponents().ToList().ForEach(container.Inject);
            }
        }
    }
}
