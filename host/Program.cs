// Does the Azure Functions host's part for local runs; it is not that host. It puts the Values of
// src/local.settings.json into the environment (a variable already set is kept), routes
// GET api/v3/casestate/orderhistories/{SapOrderNumber} into CaseStateOrderHistorySearchFunction.Run
// and writes the result with MVC's executors and Newtonsoft.Json, on 127.0.0.1:7071. Function
// keys are not checked, as a local Functions run does not check them.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Quadavan.CaseStateApi.OrderHistory;

var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "local.settings.json")));
foreach (var setting in (JObject)settings["Values"])
{
    if (Environment.GetEnvironmentVariable(setting.Key) == null)
        Environment.SetEnvironmentVariable(setting.Key, (string)setting.Value);
}

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddMvcCore().AddNewtonsoftJson();
var app = builder.Build();
app.MapGet("/api/v3/casestate/orderhistories/{SapOrderNumber}", async (HttpContext httpContext, string sapOrderNumber, ILogger<Program> log) =>
{
    var executionContext = new Microsoft.Azure.WebJobs.ExecutionContext { InvocationId = Guid.NewGuid() };
    IActionResult result = await CaseStateOrderHistorySearchFunction.Run(httpContext.Request, sapOrderNumber, log, executionContext);
    await result.ExecuteResultAsync(new ActionContext(httpContext, httpContext.GetRouteData(), new ActionDescriptor()));
});
app.Run("http://127.0.0.1:7071");
