/*
 * Installer, picked up through RunInstaller(true), that registers the program as an automatically
 * starting service named Service.Name. It takes the account from the environment variables
 * Username and Password at construction. A missing or empty Username gives LocalSystem; otherwise
 * the service runs as that user with that password.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace WDM
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            var processInstaller = new ServiceProcessInstaller();
            string username = Environment.GetEnvironmentVariable("Username");
            if (string.IsNullOrEmpty(username))
            {
                processInstaller.Account = ServiceAccount.LocalSystem;
            }
            else
            {
                processInstaller.Account = ServiceAccount.User;
                processInstaller.Username = username;
                processInstaller.Password = Environment.GetEnvironmentVariable("Password");
            }

            var serviceInstaller = new ServiceInstaller();
            serviceInstaller.ServiceName = Service.Name;
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }
    }
}
