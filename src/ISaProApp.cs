/*
 * Application-level lifecycle and service locator: exposes the start time, resolves services by
 * type, restarts with another person, and shuts down.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro
{
    //http://simpleinjector.readthedocs.io/en/latest/nondisposednotcontainercontrolled.html
    internal interface ISaProApp
    {
        DateTime AppStartedAt { get; }

        /// <summary>Shutdown the application and unbind IOC-container</summary>
        void Shutdown();

        /// <summary>
        /// The class constraint allows only reference types to be requested.
        /// </summary>
        TService GetInstance<TService>() where TService : class;

        void RestartWithOtherPerson();
    }
}
