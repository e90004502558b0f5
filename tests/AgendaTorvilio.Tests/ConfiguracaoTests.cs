/*
 * Checks two ways Aplicacao persists data. User settings are written with
 * CarregaGravaConfiguracoes(GRAVAR), read back by a newly built Aplicacao, and erased by
 * LimpaConfiguracoes. Per-screen control defaults are saved by GravaConfiguracoes under a screen
 * key and loaded onto new controls, matched by StyleId or CommandParameter, until LimpaDefault
 * erases them.
 */
using System.Collections.Generic;
using System.IO;
using Componentes;
using Xamarin.Forms;
using Xunit;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

public class ConfiguracaoTests
{
    [Fact]
    public void ConfiguracaoGravadaSobreviveANovaAplicacao()
    {
        Aplicacao app = Ambiente.NovoApp(TModuloApp.Geral);
        app.Configuracoes.Login = "ana silva";
        app.Configuracoes.IdUsuario = 5;
        app.CarregaGravaConfiguracoes(TTipoConfiguracao.GRAVAR);

        // Built directly, not through Ambiente, so the login and id it shows can only come from
        // what the GRAVAR call persisted.
        Aplicacao outra = new Aplicacao(null, TModuloApp.Geral);
        Assert.Equal("ana silva", outra.Configuracoes.Login);
        Assert.Equal(5, outra.Configuracoes.IdUsuario);

        outra.LimpaConfiguracoes();
        Assert.Null(new Aplicacao(null, TModuloApp.Geral).Configuracoes.Login);
    }

    [Fact]
    public void PadroesDaTelaGravadosECarregados()
    {
        Aplicacao app = Ambiente.NovoApp(TModuloApp.Geral);
        app.GravaConfiguracoes("actTeste", new List<object> {
            new Switch { StyleId = "swAtivo", IsToggled = true },
            new Label { StyleId = "lblBanda", Text = "Banda d'Ouro" },
            new CheckBox { CommandParameter = "3", IsChecked = true } });

        // Fresh controls carry only their identifying key; the load must fill IsToggled, Text and
        // IsChecked from the saved values.
        Switch sw = new Switch { StyleId = "swAtivo" };
        Label lbl = new Label { StyleId = "lblBanda" };
        CheckBox chk = new CheckBox { CommandParameter = "3" };
        Assert.True(app.CarregaConfiguracoes("actTeste", new List<object> { sw, lbl, chk }));
        Assert.True(sw.IsToggled);
        Assert.Equal("Banda d'Ouro", lbl.Text);
        Assert.True(chk.IsChecked);

        app.LimpaDefault();
        // After LimpaDefault nothing is saved under the same screen key, so the load reports
        // false.
        Assert.False(app.CarregaConfiguracoes("actTeste", new List<object> { sw }));
    }
}
