/*
 * Boots the web application. It builds one shared instance of each public concrete service class
 * in ZalraRen.Service and wires them into each other and into MVC and Web API controllers by
 * property type. It then sets where Razor looks for views, registers the area, API and default
 * routes, and fills an empty database from seed.sql. The services dictionary is filled only here,
 * so each later Inject sees the finished set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Mvc;
using System.Web.Routing;
using ZalraRen.Service;

namespace ZalraRen
{
    public class MvcApplication : HttpApplication
    {
        /// <summary>One instance of each service of ZalraRen.Service, by the interfaces it implements.</summary>
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>Sets every public settable property whose type is a service interface (autowiring by type).</summary>
        public static object Inject(object target)
        {
            // A property is set only when its declared type equals a key exactly; a property typed
            // as a concrete service class stays as it was.
            foreach (var p in target.GetType().GetProperties())
            {
                object service;
                if (p.CanWrite && services.TryGetValue(p.PropertyType, out service)) p.SetValue(target, service);
            }
            return target;
        }

        class ControllerFactory : DefaultControllerFactory
        {
            protected override IController GetControllerInstance(RequestContext requestContext, Type controllerType)
            {
                return (IController)Inject(base.GetControllerInstance(requestContext, controllerType));
            }
        }

        class ApiActivator : IHttpControllerActivator
        {
            public IHttpController Create(HttpRequestMessage request, HttpControllerDescriptor descriptor, Type controllerType)
            {
                // Web API controllers are built through their parameterless constructor, then
                // filled the same way as MVC controllers.
                return (IHttpController)Inject(Activator.CreateInstance(controllerType));
            }
        }

        protected void Application_Start()
        {
            foreach (var t in typeof(Db).Assembly.GetTypes().Where(t => t.Namespace == "ZalraRen.Service" && t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.IsPublic))
            {
                var ifaces = t.GetInterfaces().Where(i => i.Namespace == "ZalraRen.Service" && !i.IsGenericType).ToList();
                if (ifaces.Count == 0) continue;
                var instance = Activator.CreateInstance(t);
                // A class with several interfaces is stored once under each of them; if two
                // classes share an interface, the one met later in GetTypes order replaces the
                // earlier.
                foreach (var i in ifaces) services[i] = instance;
            }
            // Injection runs only after every service exists, so services can reference each
            // other, even in a cycle; Distinct stops a multi-interface instance from being filled
            // twice.
            foreach (var s in services.Values.Distinct()) Inject(s);

            ViewEngines.Engines.Clear();
            var razor = new RazorViewEngine();
            // {2} is the area, {1} the controller and {0} the view: view Index of controller Book
            // in area BookMRModule is first sought at ~/BookMRModule/Views/Book/Index.cshtml, then
            // in the area's Shared folder, then in ~/Views/Shared.
            razor.AreaViewLocationFormats = new[] { "~/{2}/Views/{1}/{0}.cshtml", "~/{2}/Views/Shared/{0}.cshtml", "~/Views/Shared/{0}.cshtml" };
            razor.AreaMasterLocationFormats = razor.AreaViewLocationFormats;
            razor.AreaPartialViewLocationFormats = razor.AreaViewLocationFormats;
            razor.ViewLocationFormats = new[] { "~/Views/{1}/{0}.cshtml", "~/Views/Shared/{0}.cshtml" };
            razor.MasterLocationFormats = razor.ViewLocationFormats;
            razor.PartialViewLocationFormats = razor.ViewLocationFormats;
            ViewEngines.Engines.Add(razor);
            ControllerBuilder.Current.SetControllerFactory(new ControllerFactory());

            GlobalConfiguration.Configure(cfg =>
            {
                cfg.Services.Replace(typeof(IHttpControllerActivator), new ApiActivator());
                cfg.Formatters.Remove(cfg.Formatters.XmlFormatter);
            });
            AreaRegistration.RegisterAllAreas();
            RouteTable.Routes.MapHttpRoute("nmdsapi", "nmdsapi/Controllers/{controller}/{action}"); // the WeChat sign-in address that WeixinAddress names
            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // A bare URL lands on HomeSysModule/SignIn; the namespace limit keeps this route from
            // matching same-named controllers in other namespaces.
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "HomeSysModule", action = "SignIn", id = UrlParameter.Optional },
                new[] { "ZalraRen.Controllers" });

            Seed();
        }

        /// <summary>Creates the tables, and runs App_Data/seed.sql once while there is no user.</summary>
        static void Seed()
        {
            using (var s = Db.Factory.OpenSession())
            {
                // Any existing user counts as an already seeded database; if seed.sql adds no
                // TUser row, the script runs again on every start.
                if (s.QueryOver<ZalraRen.Data.TUser>().RowCount() > 0) return;
                var sql = File.ReadAllText(HttpRuntime.AppDomainAppPath + "App_Data/seed.sql");
                using (var cmd = s.Connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        protected void Application_EndRequest()
        {
            Db.CloseSession();
        }
    }
}
