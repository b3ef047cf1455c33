using System;
using System.Threading;
using BribeVex.Droid;
using StandIn;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BribeVex.Tests
{
    /// <summary>
    /// Each test gets a new phone with the app installed; Launch starts it from its launcher.
    /// </summary>
    public abstract class Launched : IDisposable
    {
        protected readonly Phone Phone = new Phone();

        protected Launched()
        {
            Phone.Install(typeof(MainActivity).Assembly, AppContext.BaseDirectory);
        }

        protected void Launch(params string[] extras) => Phone.Launch(extras);

        protected T Get<T>() where T : class => DependencyService.Get<T>();

        protected static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(10);
        }

        public void Dispose() => Phone.Dispose();
    }
}
