/*
 * Registers the monitoring service for Installutil through two installers: one that runs the
 * process under LocalSystem and one that sets the service name, display name and description.
 */
using System.ComponentModel;

namespace Telsavia.MonitoringService
{
  // Provide the ProjectInstaller class which allows 
  // the service to be installed by the Installutil.exe tool
  [RunInstaller(true)]
  public class ProjectInstaller : System.Configuration.Install.Installer
  {
    /// <summary>
    /// Never assigned in this class, so Dispose only passes through to the base.
    /// </summary>
    private IContainer components;

    private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
    private System.ServiceProcess.ServiceInstaller serviceInstaller1;

    public ProjectInstaller()
    {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }     

    private void InitializeComponent()
    {
        this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
        this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();

        this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;        
        this.serviceProcessInstaller1.Password = null;
        this.serviceProcessInstaller1.Username = null;


      this.serviceInstaller1.Description = "Monitors Revit Server Usage";
      this.serviceInstaller1.DisplayName = "Dalrafen Monitoring";
      this.serviceInstaller1.ServiceName = "Dalrafen.Monitoring";       
       
      this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
    }
  }
}
