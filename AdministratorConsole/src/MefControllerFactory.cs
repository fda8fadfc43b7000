using System;
using System.ComponentModel.Composition;
using System.Web.Mvc;
using System.Web.Routing;
using AdministratorConsole.Core.Helpers;

namespace AdministratorConsole
{
    /// <summary>
    /// Gives MVC the controllers of the MEF catalog: a plug-in's controller exported as IController
    /// under its lower-case name ("spaceplanning"), and the app's controllers marked [Export]; any
    /// other controller is made as MVC makes it.
    /// </summary>
    public class MefControllerFactory : DefaultControllerFactory
    {
        public override IController CreateController(RequestContext requestContext, string controllerName)
        {
            return Bootstrapper.GetInstance<IController>(controllerName.ToLower()) ?? base.CreateController(requestContext, controllerName);
        }

        protected override IController GetControllerInstance(RequestContext requestContext, Type controllerType)
        {
            if (controllerType != null && controllerType.IsDefined(typeof(ExportAttribute), false))
            {
                var getInstance = typeof(Bootstrapper).GetMethod("GetInstance").MakeGenericMethod(controllerType);
                var controller = (IController)getInstance.Invoke(null, new object[] { AttributedModelServices.GetContractName(controllerType) });
                if (controller != null)
                {
                    return controller;
                }
            }
            return base.GetControllerInstance(requestContext, controllerType);
        }
    }
}
