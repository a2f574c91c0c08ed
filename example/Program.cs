// Does the COM caller's part: creates KAcMapro, connects, logs in and calls each member once.
// Run: dotnet run --project example -- <host> <port> <user> <password>
using System;
using System.Runtime.InteropServices;
using KAcMaproBD;

class Program
{
    /// <summary>
    /// Renders a value for the console: object arrays are expanded recursively into bracketed,
    /// comma-separated lists, so { "admin", 1 } prints as [admin, 1], and anything else goes
    /// through Convert.ToString, which gives an empty string for null.
    /// </summary>
    static string Texto(object valor)
    {
        var arreglo = valor as object[];
        return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "]";
    }

    /// <summary>
    /// Runs one call and prints its result under the given name. A COMException is caught and
    /// printed so the remaining calls still run; any other exception type still ends the program.
    /// </summary>
    static void Mostrar(string nombre, Func<object> llamada)
    {
        try
        {
            Console.WriteLine(nombre + ": " + Texto(llamada()));
        }
        catch (COMException ex)
        {
            Console.WriteLine(nombre + ": COMException " + ex.Message);
        }
    }

    static void Main(string[] args)
    {
        var kacmapro = new KAcMapro();
        // Must come before any other member call. With fewer than two arguments the indexing
        // throws before anything is sent; args[2] and args[3] are only read later, inside the
        // ProgramLogin lambda.
        kacmapro.Set_Appserver(args[0], args[1]);
        // These locals are shared by all the calls below, so a value printed later may have been
        // set by an earlier out or ref argument; owner in particular is passed by ref to several
        // AS_ members.
        object salida, owner = "owner", parametros = new object[] { "p1" }, valores = "id=7";
        string error;
        int cuenta;
        // For members with out parameters, the lambda returns an array of the return value
        // followed by the outputs, so Texto prints them together on one line.
        Mostrar("ProgramLogin", () => new object[] { kacmapro.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error), salida, error });
        // Void members return "ok" so Mostrar has something to print when no exception occurs.
        Mostrar("AsignaEmpresa", () => { kacmapro.AsignaEmpresa(new object[] { "EMP01" }); return "ok"; });
        Mostrar("ActualizarSalidas", () => { kacmapro.ActualizarSalidas("NOM001"); return "ok"; });
        Mostrar("Generic", () => new object[] { kacmapro.Generic(new object[] { "a", 1 }, out salida), salida });
        Mostrar("BuscarFechaServidor", () => kacmapro.BuscarFechaServidor());
        Mostrar("BuscarPathProgramaArreglo", () => { kacmapro.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "x=1", "A", "admin", out salida); return salida; });
        Mostrar("GenerarRMT", () => kacmapro.GenerarRMT(new object[] { "r1", "r2" }));
        Mostrar("EjecutarSQL", () => new object[] { kacmapro.EjecutarSQL(new object[] { "select 1" }, out salida, out error), salida, error });
        Mostrar("AS_ApplyUpdates", () => new object[] { kacmapro.AS_ApplyUpdates("Empleados", "datos", -1, out cuenta, ref owner), cuenta });
        Mostrar("AS_GetRecords", () => new object[] { kacmapro.AS_GetRecords("Empleados", -1, out cuenta, 0, "select *", ref parametros, ref owner), cuenta, owner });
        Mostrar("AS_GetProviderNames", () => kacmapro.AS_GetProviderNames());
        Mostrar("AS_GetParams", () => kacmapro.AS_GetParams("Empleados", ref owner));
        Mostrar("AS_DataRequest", () => kacmapro.AS_DataRequest("Empleados", new object[] { "d1" }));
        Mostrar("AS_RowRequest", () => kacmapro.AS_RowRequest("Empleados", "fila", 1, ref owner));
        // The result comes back through the ref argument, so valores is printed rather than a
        // return value.
        Mostrar("AS_Execute", () => { kacmapro.AS_Execute("Empleados", "update", ref valores, ref owner); return valores; });
        // Reached only when every exception raised above was a COMException.
        kacmapro.Dispose();
    }
}
