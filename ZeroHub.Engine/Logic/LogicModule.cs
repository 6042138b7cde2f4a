/*
 * Ninject bindings that make the entities dictionary and the ADC hub engine a single instance each
 * per kernel.
 */
using Ninject.Modules;

namespace ZeroHub.Engine.Logic
{
    class LogicModule : NinjectModule
    {
		#region Overrides of NinjectModule

		public override void Load()
		{
			Bind<IEntitiesDictionary>().To<EntitiesDictionary>().InSingletonScope();
			Bind<IHubEngine>().To<ADCHubEngine>().InSingletonScope();
		}

		#endregion
	}
}
