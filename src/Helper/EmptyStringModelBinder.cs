using System.Web.Http.Controllers;
using System.Web.Http.ModelBinding;

namespace Jalredex.TicketingSystem.API.Helper
{
    /// <summary>
    /// Binds a string parameter to its query value as sent, so that an empty value such as "user="
    /// reaches the action as an empty string instead of failing the global model validation.
    /// </summary>
    public class EmptyStringModelBinder : IModelBinder
    {
        public bool BindModel(HttpActionContext actionContext, ModelBindingContext bindingContext)
        {
            var value = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
            if (value == null)
            {
                return false;
            }
            bindingContext.ModelState.SetModelValue(bindingContext.ModelName, value);
            bindingContext.Model = value.AttemptedValue;
            return true;
        }
    }
}
