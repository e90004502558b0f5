using System;

namespace Componentes
{
    public class VariaveisLocais
    {
        // Configuração deste aplicativo (AgendaTorvilio)
        public TConfigApp buscaConfigApp()
        {
            TConfigApp config = new TConfigApp();

            config.DominioLogin = "@agendatorvilio";
            config.DominioIdEmpresaGrupo = 1;
            config.NomeAplicativo = "AgendaTorvilio";

            return config;
        }

        // Endereço dos serviços: variável de ambiente AGENDA_URL_SERVICOS, ou o de produção
        public static string UrlServicos()
        {
            string url = Environment.GetEnvironmentVariable("AGENDA_URL_SERVICOS");

            if (Utils.StringEmpty(url))
                return "https://ws.servicos.example/agenda/";

            return url;
        }
    }
}
