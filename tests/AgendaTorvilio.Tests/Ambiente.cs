using System;
using System.IO;
using Componentes;

// Ambiente novo para um teste: pasta HOME nova (SharedPreferences em HOME/shared_prefs, banco local em MyDocuments,
// que no .NET é HOME/Documents e precisa existir), Application do Forms e Aplicacao.
public static class Ambiente
{
    public static Aplicacao NovoApp(TModuloApp modulo)
    {
        string home = Path.Combine(Path.GetTempPath(), "agenda-teste-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
        Xamarin.Forms.Hospedeiro.Reinicia();
        new Xamarin.Forms.Application();
        return new Aplicacao(new ExtendedContentPage(), modulo);
    }

    // Um comando direto no banco do back-end stand-in (para mudar ou conferir seus dados)
    public static object Sql(Servidor.Servidor servidor, string comando)
    {
        using (var c = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + servidor.CaminhoBanco + ";Pooling=False"))
        {
            c.Open();
            var cmd = c.CreateCommand();
            cmd.CommandText = comando;
            return cmd.ExecuteScalar();
        }
    }
}
