/*
 * Exercises KAcMapro against a separate server process. xUnit creates a new instance for each
 * [Fact], so the field initializers start a fresh server on a free port and a fresh KAcMapro for
 * every test, and Dispose tears both down afterwards. Conectado sets the address and logs in as
 * admin. Reiniciar restarts the server on the same port to cut the connection, and can change the
 * password. Most expected values are built by the server from the inputs, so the assertions check
 * how arguments and results travel in each direction.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KAcMaproBD.Tests
{
    public class KAcMaproTests : IDisposable
    {
        /// <summary>
        /// The password given here must match the one Conectado sends, or its login assertion
        /// fails.
        /// </summary>
        Servidor servidor = new Servidor("secreto", Servidor.PuertoLibre());
        KAcMapro kacmapro = new KAcMapro();
        /// <summary>
        /// owner starts as "o", which Lecturas_MIDAS expects AS_GetParams to echo back.
        /// </summary>
        object salida, owner = "o";
        string error;
        int cuenta;

        /// <summary>
        /// Returns the same kacmapro field for chaining, so later lines in a test may use either
        /// one.
        /// </summary>
        KAcMapro Conectado()
        {
            kacmapro.Set_Appserver("127.0.0.1", servidor.Puerto);
            Assert.Equal(0, kacmapro.ProgramLogin(new object[] { "admin", "secreto" }, out salida, out error));
            return kacmapro;
        }

        void Reiniciar(string clave)
        {
            // The right-hand servidor.Puerto is read before the assignment replaces the field, so
            // the new process binds the old port. The client keeps its channel to the killed
            // process.
            servidor.Dispose();
            servidor = new Servidor(clave, servidor.Puerto);
        }

        public void Dispose()
        {
            kacmapro.Dispose();
            servidor.Dispose();
        }

        [Fact]
        public void ProgramLogin_da_cero_y_la_sesion_o_el_error_del_servidor()
        {
            Conectado();
            // Session 1 is expected because this is the first successful login against a freshly
            // started process.
            Assert.Equal(new object[] { "admin", 1 }, (object[])salida);
            Assert.Equal("", error);

            // A separate object keeps the failed login off the logged-in session. The failure
            // shows up as a nonzero return plus the server's text in error, not as an exception.
            var otro = new KAcMapro();
            otro.Set_Appserver("127.0.0.1", servidor.Puerto);
            Assert.NotEqual(0, otro.ProgramLogin(new object[] { "admin", "malo" }, out salida, out error));
            Assert.Equal("Usuario o contraseña incorrectos", error);
            otro.Dispose();
        }

        [Fact]
        public void BuscarFechaServidor_trae_el_reloj_del_servidor()
        {
            Assert.InRange(Conectado().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Generic_envia_el_arreglo_y_trae_la_respuesta()
        {
            Assert.Equal(2, Conectado().Generic(new object[] { "a", 1 }, out salida));
            // Both leading elements are empty because nothing was assigned in this session; the
            // input array comes back as the third element.
            Assert.Equal(new object[] { "", "", new object[] { "a", 1 } }, (object[])salida);
        }

        [Fact]
        public void EjecutarSQL_trae_datos_o_el_error_de_la_sentencia()
        {
            Assert.Equal(0, Conectado().EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "", "select 1" }, (object[])salida);
            Assert.Equal("", error);
            // A statement of only blanks gives a nonzero code and a message, not an exception.
            Assert.NotEqual(0, kacmapro.EjecutarSQL(new object[] { " " }, out salida, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void AsignaEmpresa_y_ActualizarSalidas_quedan_en_la_sesion()
        {
            // Both values persist in the session and are read back from Generic's output positions
            // 0 and 1.
            Conectado().AsignaEmpresa(new object[] { "EMP01" });
            kacmapro.ActualizarSalidas("NOM001");
            kacmapro.Generic(new object[] { "a" }, out salida);
            Assert.Equal("EMP01", ((object[])salida)[0]);
            Assert.Equal("NOM001", ((object[])salida)[1]);
        }

        [Fact]
        public void GenerarRMT_envia_el_arreglo()
        {
            Assert.Equal(3, Conectado().GenerarRMT(new object[] { "r1", "r2", "r3" }));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_trae_una_ruta_por_programa()
        {
            Conectado().BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "x=1", "A", "admin", out salida);
            // Each path starts with "/" because no company was assigned, which leaves the first
            // joined segment empty.
            Assert.Equal(new object[] { "/A/admin/NOM001?x=1", "/A/admin/NOM002?x=1" }, (object[])salida);
        }

        [Fact]
        public void Lecturas_MIDAS()
        {
            // Registers the provider first, so GetProviderNames then lists only "Empleados". The
            // two spaces expected from AS_GetParams hold the empty company between the name and
            // owner.
            Conectado().AS_ApplyUpdates("Empleados", "datos", -1, out cuenta, ref owner);
            Assert.Equal("Empleados", kacmapro.AS_GetProviderNames());
            Assert.Equal("Empleados  o", kacmapro.AS_GetParams("Empleados", ref owner));
            Assert.Equal("Empleados 2 [d1, d2]", kacmapro.AS_DataRequest("Empleados", new object[] { "d1", "d2" }));
            Assert.Equal("Empleados fila 3", kacmapro.AS_RowRequest("Empleados", "fila", 3, ref owner));
        }

        [Fact]
        public void Escrituras_MIDAS_se_leen_despues()
        {
            // The server returns null; the expected DBNull.Value shows that KAcMapro hands a null
            // result back as DBNull.
            Assert.Equal(DBNull.Value, Conectado().AS_ApplyUpdates("Empleados", new byte[] { 1, 2 }, -1, out cuenta, ref owner));
            Assert.Equal(0, cuenta);
            object parametros = new object[] { "p1", "p2" };
            // The stored bytes come back unchanged. cuenta is 2 because it counts the two
            // parametros, owner is replaced by the command text, and parametros survives the round
            // trip as it was sent.
            Assert.Equal(new byte[] { 1, 2 }, kacmapro.AS_GetRecords("Empleados", -1, out cuenta, 0, "select *", ref parametros, ref owner));
            Assert.Equal(2, cuenta);
            Assert.Equal("select *", owner);
            Assert.Equal(new object[] { "p1", "p2" }, parametros);

            object valores = "id=7";
            kacmapro.AS_Execute("Empleados", "update", ref valores, ref owner);
            Assert.Equal("Empleados update id=7", valores);
        }

        [Fact]
        public void Conexion_perdida_se_reconecta_e_ingresa_de_nuevo()
        {
            Conectado();
            Reiniciar("secreto");
            // The restarted server refuses any call before a login, so this success shows that
            // KAcMapro logged in again by itself. It returns 1 because one element was sent.
            Assert.Equal(1, kacmapro.Generic(new object[] { "a" }, out salida));
        }

        [Fact]
        public void Conexion_perdida_con_ingreso_rechazado_da_el_error_del_servidor()
        {
            Conectado();
            // With a different password the automatic login fails, and the server's login message
            // becomes the COMException text.
            Reiniciar("otra");
            var ex = Assert.Throws<COMException>(() => kacmapro.BuscarFechaServidor());
            Assert.Equal("Usuario o contraseña incorrectos", ex.Message);
        }

        [Fact]
        public void ProgramLogin_no_se_reintenta_y_Dispose_aborta_el_canal_fallado()
        {
            Conectado();
            Reiniciar("secreto");
            // The first call finds the session ended and leaves the channel open; the second one
            // fails to send and faults it.
            for (int i = 0; i < 2; i++)
                Assert.Throws<COMException>(() => kacmapro.ProgramLogin(new object[] { "admin", "secreto" }, out salida, out error));
            // The test passes only if Dispose does not throw on the faulted channel.
            kacmapro.Dispose();
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            Conectado().Dispose();
            // After Dispose, a call throws instead of reconnecting.
            Assert.Throws<COMException>(() => kacmapro.BuscarFechaServidor());
        }

        [Fact]
        public void Fallas_y_errores_se_vuelven_COMException()
        {
            // No Set_Appserver has been called yet; the NullReferenceException raised inside
            // KAcMapro arrives as a COMException whose message begins with that type's name.
            Assert.StartsWith("System.NullReferenceException", Assert.Throws<COMException>(() => kacmapro.GenerarRMT(new object[0])).Message);
            // Its own object: Mono's listener now and then loses a connection that follows the close
            // of another one, as Conectado's Set_Appserver would do here.
            var sinIngreso = new KAcMapro();
            sinIngreso.Set_Appserver("127.0.0.1", servidor.Puerto);
            // A session without a login gets the server's refusal text as the message.
            Assert.Equal("Sesión sin ingreso: llame a ProgramLogin primero", Assert.Throws<COMException>(() => sinIngreso.GenerarRMT(new object[0])).Message);
            Conectado();
            object parametros = "p";
            Assert.Equal("Proveedor desconocido: Nadie", Assert.Throws<COMException>(() => kacmapro.AS_GetRecords("Nadie", -1, out cuenta, 0, "", ref parametros, ref owner)).Message);
        }

        [Fact]
        public void Conversiones_de_entrada()
        {
            // DBNull given for an array is sent as a one-element array holding "", so Generic
            // returns 1. AS_DataRequest then gives "Empleados 1 []": the length is 1, but the
            // single empty string prints as nothing inside the brackets.
            Assert.Equal(1, Conectado().Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, ((object[])salida)[2]);
            Assert.Equal("Empleados 1 []", kacmapro.AS_DataRequest("Empleados", DBNull.Value));

            kacmapro.AS_ApplyUpdates("Empleados", "datos", -1, out cuenta, ref owner);
            object parametros = DBNull.Value;
            // DBNull Params also becomes a one-element array, so cuenta is 1. The null CommandText
            // reaches the server as "" and is echoed back into owner.
            kacmapro.AS_GetRecords("Empleados", -1, out cuenta, 0, null, ref parametros, ref owner);
            Assert.Equal(1, cuenta);
            Assert.Equal("", owner);
        }
    }
}
