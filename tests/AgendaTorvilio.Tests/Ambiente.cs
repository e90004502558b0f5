using System;
using System.IO;
using Componentes;

// Ambiente novo para um teste: pasta HOME nova (SharedPreferences em HOME/shared_prefs, banco local em MyDocuments,
// que no .NET é HOME/Documents e precisa existir), Application do Forms e Aplicacao.
public static class Ambiente
{
    public static Aplicacao NovoApp(TModuloApp modulo)
    {
        // A new folder per call keeps preferences and the local database of one test away from the
        // next.
        string home = Path.Combine(Path.GetTempPath(), "agenda-teste-" + Guid.NewGuid().ToString("N"));
        // Documents must exist before the local database is opened there.
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        // HOME is set before anything below reads it.
        Environment.SetEnvironmentVariable("HOME", home);
        Xamarin.Forms.Hospedeiro.Reinicia();
        new Xamarin.Forms.Application();
        return new Aplicacao(new ExtendedContentPage(), modulo);
    }

}

// Testes contra o back-end stand-in, iniciado numa porta livre, com a URL de serviços do app apontada para ele
public abstract class ComServidor : IDisposable
{
    protected readonly string pasta = Path.Combine(Path.GetTempPath(), "agenda-servidor-" + Guid.NewGuid().ToString("N"));
    protected readonly Servidor.Servidor servidor;

    protected ComServidor()
    {
        // Port 0 picks a free port. The app finds the server through this variable, so one server
        // per test instance.
        servidor = Servidor.Servidor.Inicia(0, pasta);
        Environment.SetEnvironmentVariable("AGENDA_URL_SERVICOS", servidor.UrlBase);
    }

    public void Dispose()
    {
        servidor.Para();
        // Recursive: takes the database and any stored S3 objects with it.
        Directory.Delete(pasta, true);
    }

    // Um comando direto no banco do back-end stand-in (para mudar ou conferir seus dados)
    protected object Sql(string comando)
    {
        // Pooling off so the file is really closed after each command, letting Dispose delete the
        // folder.
        using (var c = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + servidor.CaminhoBanco + ";Pooling=False"))
        {
            c.Open();
            var cmd = c.CreateCommand();
            cmd.CommandText = comando;
            // First column of the first row; null when the query returns no rows.
            return cmd.ExecuteScalar();
        }
    }
}
