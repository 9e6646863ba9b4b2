// ZenviRo.host: the host's part (the billing program is not here). Creates the named ZenviRo.functions class, calls the
// named public function with the keys given and prints the result. Usage: ZenviRo.host.exe [Clase.]Funcion clave [clave2|tipo]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using softv.Entities;

namespace ZenviRo.host
{
    public static class Program
    {
        /// <summary>
        /// Exit codes are 2 for bad usage or no unique match, 1 when the function threw, and 0 when
        /// the result was printed.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("uso: ZenviRo.host.exe [Clase.]Funcion clave [clave2|tipo]");
                return 2;
            }
            // The functions write their PDF files under <base>/Reportes, which the host provides.
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reportes"));
            // Without a dot, every type is searched. With Clase.Funcion, the first part must match
            // the type name and the last part the method.
            string[] nombre = args[0].Split('.');
            // Only types from the assembly that holds Log are searched.
            var funciones = typeof(ZenviRo.functions.Log).Assembly.GetTypes()
                .Where(t => nombre.Length == 1 || t.Name == nombre[0])
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                .Where(m => m.Name == nombre[nombre.Length - 1] && m.ReturnType == typeof(ResultEntity)
                            && m.GetParameters().Length == args.Length - 1).ToList();
            if (funciones.Count != 1)
            {
                Console.Error.WriteLine(funciones.Count == 0 ? "Funcion no encontrada: " + args[0]
                    : "Funcion ambigua, indique la clase: " + string.Join(", ", funciones.Select(m => m.DeclaringType.Name + "." + m.Name)));
                return 2;
            }
            MethodInfo funcion = funciones[0];
            object[] valores = funcion.GetParameters()
                .Select((p, i) => p.ParameterType == typeof(string) ? (object)args[i + 1] : (object)(long?)long.Parse(args[i + 1])).ToArray();
            try
            {
                // Field initializers run inside CreateInstance and read configuration. A missing
                // setting surfaces as the TargetInvocationException handled below.
                var result = (ResultEntity)funcion.Invoke(Activator.CreateInstance(funcion.DeclaringType), valores);
                Console.WriteLine("IdResult: " + result.IdResult);
                Console.WriteLine("Message: " + result.Message);
                Console.WriteLine("urlReporte: " + result.urlReporte);
                return 0;
            }
            catch (TargetInvocationException ex)
            {
                // The reflection wrapper is skipped, and each inner cause is printed down to the
                // root.
                for (Exception e = ex.InnerException; e != null; e = e.InnerException) Console.Error.WriteLine(e.GetType().Name + ": " + e.Message);
                return 1;
            }
        }
    }
}
