// Stand-in for the Zenject DI container: constructor and [Inject] field injection (private and
// inherited fields), single instances, instances, conditions on the injected class, interface-wide
// bindings, parent containers, and the Initialize / Tick / Dispose lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public bool Optional { get; set; }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public class Binding
    {
        internal readonly List<Type> contracts = new List<Type>();
        internal Type concrete;
        internal object instance;
        internal bool hasInstance, single;
        internal Type whenInjectedInto;
        readonly DiContainer container;

        internal Binding(DiContainer container, Type concrete, IEnumerable<Type> contracts)
        {
            this.container = container;
            this.concrete = concrete;
            this.contracts.AddRange(contracts);
        }

        public Binding To<TConcrete>() { concrete = typeof(TConcrete); return this; }
        public Binding AsSingle() { single = true; return this; }
        public Binding AsTransient() { single = false; return this; }
        /// <summary>
        /// NonLazy does nothing in this stub, while Zenject creates a NonLazy binding's object when
        /// the container starts; here Start creates only what is bound to ITickable, IDisposable or
        /// IInitializable, and any other binding waits for its first resolve.
        /// </summary>
        public Binding NonLazy() { return this; }

        public Binding FromInstance(object value)
        {
            instance = value;
            hasInstance = true;
            return this;
        }

        public Binding WhenInjectedInto<T>() { whenInjectedInto = typeof(T); return this; }

        internal object Get() => hasInstance ? instance : single ? container.Single(concrete) : container.Instantiate(concrete);
    }

    public class DiContainer
    {
        readonly List<Binding> bindings = new List<Binding>();
        readonly Dictionary<Type, object> singles = new Dictionary<Type, object>();
        readonly List<ITickable> tickables = new List<ITickable>();
        readonly List<IDisposable> disposables = new List<IDisposable>();

        public DiContainer(DiContainer parent = null)
        {
            ParentContainer = parent;
            Bind<DiContainer>().FromInstance(this);
        }

        public DiContainer ParentContainer { get; }

        Binding Add(Type concrete, IEnumerable<Type> contracts)
        {
            var binding = new Binding(this, concrete, contracts);
            bindings.Add(binding);
            return binding;
        }

        static IEnumerable<Type> Interfaces<T>() => typeof(T).GetInterfaces();

        public Binding Bind<T>() => Add(typeof(T), new[] { typeof(T) });
        public Binding BindInterfacesTo<T>() => Add(typeof(T), Interfaces<T>());
        public Binding BindInterfacesAndSelfTo<T>() => Add(typeof(T), Interfaces<T>().Prepend(typeof(T)));

        internal object Single(Type concrete)
        {
            if (!singles.TryGetValue(concrete, out var value))
            {
                value = Instantiate(concrete);
                singles[concrete] = value;
            }
            return value;
        }

        IEnumerable<Binding> Matching(Type contract, Type injectedInto) =>
            bindings.Where(b => b.contracts.Contains(contract) &&
                                (b.whenInjectedInto == null || (injectedInto != null && b.whenInjectedInto.IsAssignableFrom(injectedInto))));

        public bool HasBinding<T>() => TryResolve(typeof(T), null, out _);

        bool TryResolve(Type contract, Type injectedInto, out object value)
        {
            // When several bindings match, this stub takes the first one bound, while Zenject
            // throws on multiple matches for a single resolve.
            var binding = Matching(contract, injectedInto).FirstOrDefault();
            if (binding != null)
            {
                value = binding.Get();
                return true;
            }
            value = null;
            return ParentContainer != null && ParentContainer.TryResolve(contract, injectedInto, out value);
        }

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type contract, Type injectedInto = null)
        {
            if (!TryResolve(contract, injectedInto, out var value))
            {
                throw new ZenjectException("Unable to resolve " + contract.Name + (injectedInto != null ? " while building " + injectedInto.Name : ""));
            }
            return value;
        }

        public T Instantiate<T>() => (T)Instantiate(typeof(T));

        public object Instantiate(Type concrete)
        {
            var ctors = concrete.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.GetCustomAttribute<InjectAttribute>() != null)
                       ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).First();
            var args = ctor.GetParameters().Select(p => Resolve(p.ParameterType, concrete)).ToArray();
            var value = ctor.Invoke(args);
            Inject(value);
            return value;
        }

        /// <summary>Sets every [Inject] field and property of the object, its base classes' private ones included.</summary>
        public void Inject(object target)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(flags))
                {
                    var attribute = field.GetCustomAttribute<InjectAttribute>();
                    if (attribute == null) { continue; }
                    if (TryResolve(field.FieldType, target.GetType(), out var value)) { field.SetValue(target, value); }
                    else if (!attribute.Optional) { Resolve(field.FieldType, target.GetType()); }
                }
                foreach (var property in t.GetProperties(flags).Where(p => p.GetCustomAttribute<InjectAttribute>() != null && p.CanWrite))
                {
                    // Properties ignore Optional in this stub and throw when unbound, while
                    // Zenject skips an optional property it cannot resolve.
                    property.SetValue(target, Resolve(property.PropertyType, target.GetType()));
                }
            }
        }

        IEnumerable<object> ResolveAllOwn(Type contract) => Matching(contract, null).Select(b => b.Get()).Distinct().ToList();

        /// <summary>Creates what the installers bound to the lifecycle interfaces and initializes it.</summary>
        internal void Start()
        {
            tickables.AddRange(ResolveAllOwn(typeof(ITickable)).Cast<ITickable>());
            disposables.AddRange(ResolveAllOwn(typeof(IDisposable)).Cast<IDisposable>());
            foreach (IInitializable initializable in ResolveAllOwn(typeof(IInitializable))) { initializable.Initialize(); }
        }

        internal void Tick()
        {
            foreach (var tickable in tickables.ToList()) { tickable.Tick(); }
        }

        internal void Dispose()
        {
            foreach (var disposable in disposables.AsEnumerable().Reverse()) { disposable.Dispose(); }
            disposables.Clear();
            tickables.Clear();
        }
    }
}
