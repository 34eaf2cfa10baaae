using System;
using System.Collections.Generic;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace TelneRix.Helpers
{
    /// <summary>
    /// Hands ServiceLocator's calls on to SimpleIoc, which in the .NET Standard build of MVVM Light
    /// no longer implements IServiceLocator itself.
    /// </summary>
    public class SimpleIocServiceLocator : ServiceLocatorImplBase
    {
        protected override object DoGetInstance(Type serviceType, string key)
        {
            return SimpleIoc.Default.GetInstance(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return SimpleIoc.Default.GetAllInstances(serviceType);
        }
    }
}
