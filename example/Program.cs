// Does a COM client's part: creates KBiCargo, points it at the application server and logs in, then
// makes a few calls. Usage: dotnet run --project example -- HOST PORT USER PASSWORD
using System;
using KBiCargoBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KBiCargo cargo = new KBiCargo();
            cargo.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int resultado = cargo.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);
            if (resultado != 0 || !String.IsNullOrEmpty(error)) return;

            Console.WriteLine("BuscarFechaServidor: " + cargo.BuscarFechaServidor());

            int recsOut;
            object parametros = new object[] { "2026", 5 };
            object ownerData = null;
            object registros = cargo.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, null, ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + Text(registros) + " RecsOut " + recsOut);

            object salida;
            int generic = cargo.Generic(new object[] { "CONSULTA", 1 }, out salida);
            Console.WriteLine("Generic: " + generic + " " + Text(salida));
            cargo.Dispose();
        }

        private static string Text(object value)
        {
            if (value is object[] items) return "[" + String.Join(", ", Array.ConvertAll(items, Text)) + "]";
            return value == null ? "null" : value.ToString();
        }
    }
}
