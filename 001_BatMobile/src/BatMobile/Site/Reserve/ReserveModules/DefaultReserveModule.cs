using BatMobile.Modules;

namespace BatMobile.Site.Reserve.ReserveModules
{
    /// <summary>
    /// Built-in reserve module whose id is derived from the application module, for example
    /// "ReserveModule_OBVOBEX".
    /// </summary>
    public class DefaultReserveModule : ReserveModule
    {
        public ApplicationModule Module { get; protected set; }

        public DefaultReserveModule() { }

        public DefaultReserveModule(ApplicationModule module) : base(
            idRoot: null,
            idReserveModules: null,
            id: $"{nameof(ReserveModule)}_{module}")
        {
            Module = module;
        }

        /// <summary>
        /// The name comes from the application module settings, because the base gets a null name.
        /// </summary>
        public override string GetName() => ApplicationModules.Instance.GetSettings(Module).GetName();
    }
}
