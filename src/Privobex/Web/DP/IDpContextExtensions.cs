/*
 * Handles DP POST requests for pages and controls. The x-inedodp-ptype header selects the mode.
 * "default" deserializes the body into TDataIn, calls ProcessData, adds a redirect or close-modal
 * header, and writes the output as JSON. "validate" runs the server validator of the one property
 * named by x-inedodp-vprop and writes its result as JSON. Any other value, or a missing header,
 * throws.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web;
using Privobex.Web.ClientResources;
using Privobex.Web.PageFree;
using Newtonsoft.Json;

namespace Privobex.Web.DP
{
    internal static class IDpContextExtensions
    {
        public static void ProcessPostRequest<TDataIn, TDataOut>(this IDpContextHost<TDataIn, TDataOut> dp)
            where TDataIn : class, new()
            where TDataOut : class, new()
        {
            var context = dp.Context;
            var requestType = context.Request.Headers["x-inedodp-ptype"];
            if (requestType == null)
                throw new InvalidOperationException("x-inedodp-ptype is missing");

            var serializer = JsonSerializer.CreateDefault();
            TDataIn input = default(TDataIn);
            // The body is deserialized before the mode check, so both modes read the posted model.
            input = (TDataIn)serializer.Deserialize(new StreamReader(context.Request.InputStream), typeof(TDataIn));

            if (requestType == "default")
            {
                var output = dp.ProcessData(input);

                // Checked after ProcessData, so ProcessData can set RedirectUrl or
                // CloseModalOptions; a redirect takes precedence over closing a modal.
                if (!string.IsNullOrEmpty(dp.RedirectUrl))
                    context.Response.AddHeader("x-inedodp-redirect", dp.RedirectUrl);
                else if (dp.CloseModalOptions != null)
                    context.Response.AddHeader("x-inedodp-closemodal", PrivobexLib.Util.JavaScript.ToJson(dp.CloseModalOptions));

                context.Response.ContentType = "application/json";
                // The output is written to the response as JSON.
                serializer.Serialize(context.Response.Output, output);
            }
            else if (requestType == "validate")
            {
                var propName = context.Request.Headers["x-inedodp-vprop"];
                if (string.IsNullOrEmpty(propName))
                    throw new InvalidOperationException("x-inedodp-vprop is missing.");

                // The rules come from TDataOut's property; the value is read from the TDataIn
                // input's property of the same name (null when the input has none).
                var prop = typeof(TDataOut).GetProperty(propName);
                if (prop == null)
                    throw new InvalidOperationException("Unknown x-inedodp-vprop for type: " + propName);

                // Only properties carrying DpValidateAttribute with a ServerValidatorType can be
                // validated on the server.
                var attrib = prop.GetCustomAttribute<DpValidateAttribute>();
                if (attrib == null)
                    throw new InvalidOperationException("Invalid x-inedodp-vprop for type: " + propName);

                if (attrib.ServerValidatorType == null)
                    throw new InvalidOperationException("Bad attribute on x-inedodp-vprop for type: " + propName);
                // A new validator instance is created per request through its parameterless
                // constructor.
                var validator = (IDpServerValidator)Activator.CreateInstance(attrib.ServerValidatorType);

                // The validator receives the whole input as well, so it can check the value
                // against other fields.
                var result = validator.Validate(propName, typeof(TDataIn).GetProperty(propName)?.GetValue(input, null), input);

                context.Response.ContentType = "application/json";
                serializer.Serialize(context.Response.Output, result);
            }
            else
            {
                // Any ptype other than "default" or "validate" is rejected.
                throw new InvalidOperationException("Unknown x-inedodp-ptype header: " + requestType);
            }
        }
    }
}
