/*
 * Tests for the Utils helper and the Aplicacao methods that depend on it: loading typed rows from
 * JSON into an ERPDataTable, CPF/CNPJ/e-mail validation, masks, per-database SQL literals and
 * query rewrites, installment splitting, compression round-trips and time-zone conversion. Most
 * tests call the shared Utils field directly. The JSON-loading and time-zone tests build their own
 * Aplicacao through Ambiente.NovoApp.
 */
using System;
using Componentes;
using Xunit;

public class UtilsTests
{
    /// <summary>
    /// xUnit creates a new test-class instance for each test, so this Utils (built with a null
    /// argument) is never shared between tests.
    /// </summary>
    readonly Utils ut = new Utils(null);

    [Fact]
    public void AlimentaDataTableCriaColunasTipadas()
    {
        Aplicacao app = Ambiente.NovoApp(TModuloApp.Geral);
        TGrupoCampos grupo = new TGrupoCampos { Colunas = new[] {
            new TColuna { Nome = "ID_BANDA", Tipo = "System.Int32" }, new TColuna { Nome = "CACHE", Tipo = "System.Decimal" },
            new TColuna { Nome = "NOME", Tipo = "System.String" }, new TColuna { Nome = "DATA", Tipo = "System.DateTime" } } };
        ERPDataTable[] cds = { new ERPDataTable(TModuloApp.Geral) };

        // The second JSON object leaves out CACHE and DATA. This checks that missing keys still
        // give a row instead of failing the load.
        Assert.True(app.BuscaDadosFinaliza(new[] { grupo }, ref cds,
            new[] { "[{\"ID_BANDA\":3,\"CACHE\":1500.5,\"NOME\":\"Os Tchês\",\"DATA\":\"2024-05-31T21:30:00\"},{\"ID_BANDA\":4,\"NOME\":\"Banda X\"}]" }));

        ERPDataTable dt = cds[0];
        // Rows loaded from JSON strings are expected to mark the table as Remoto.
        Assert.Equal(ERPDataTable.TTipo.Remoto, dt.Tipo);
        // Column types come from each TColuna.Tipo name, not from the JSON values, so
        // "CACHE":1500.5 becomes decimal rather than double.
        Assert.Equal(new[] { typeof(int), typeof(decimal), typeof(string), typeof(DateTime) },
            new[] { dt.Columns[0].DataType, dt.Columns[1].DataType, dt.Columns[2].DataType, dt.Columns[3].DataType });
        Assert.Equal(2, dt.Count());
        Assert.Equal(3, dt.get(0).AsInteger("ID_BANDA"));
        Assert.Equal(1500.5m, dt.get(0)["CACHE"]);
        Assert.Equal(new DateTime(2024, 5, 31, 21, 30, 0), dt.get(0)["DATA"]);
        Assert.Equal("Banda X", dt.get(1).AsString("NOME"));
        // CACHE was absent in the second object, and AsString is expected to give "" for it.
        Assert.Equal("", dt.get(1).AsString("CACHE"));
    }

    [Fact]
    public void ValidaCPFCNPJEEmail()
    {
        Assert.True(ut.CPFValido("529.982.247-25"));
        Assert.False(ut.CPFValido("529.982.247-24"));
        // Repeated-digit CPFs must be rejected even when they pass the check-digit arithmetic.
        Assert.False(ut.CPFValido("111.111.111-11"));
        Assert.True(ut.CNPJValido("11.222.333/0001-81"));
        Assert.False(ut.CNPJValido("11.222.333/0001-80"));
        // Leading and trailing spaces are accepted, so the address is trimmed before it is
        // checked.
        Assert.True(ut.EmailValido(" ana@torvilio.com.br "));
        Assert.False(ut.EmailValido("ana@.com"));
        Assert.False(ut.EmailValido("ana@torvilio"));
        Assert.False(ut.EmailValido("ana@a@b.com"));
    }

    [Fact]
    public void MascarasEFormatos()
    {
        Assert.Equal("529.982.247-25", ut.Mascara("52998224725", "###.###.###-##"));
        // Only the digits 93000000 fill the eight # slots; the dot in the input is dropped.
        Assert.Equal("93000-000", ut.Mascara("93.000000", "#####-###"));
        Assert.Equal("ABC-1234", ut.FormataPlaca("ABC1234"));
        // A plate that is not seven characters long is returned unformatted.
        Assert.Equal("ABC12", ut.FormataPlaca("ABC12"));
        Assert.Equal("(51) 99999-8888", ut.FormataCelular("51", "99998888"));
        // A number too short for the mask comes back as the area code plus the number, with no
        // punctuation.
        Assert.Equal("519999", ut.FormataCelular("51", "9999"));
    }

    [Fact]
    public void LiteraisSQLPorBanco()
    {
        DateTime d = new DateTime(2024, 5, 31, 21, 5, 9);
        Assert.Equal("convert(DATETIME, '2024-05-31 21:05:09', 21)", ut.DataHoraPSQL(d, TTipoBanco.SQLSERVER));
        Assert.Equal("CAST('2024-05-31 21:05:09' AS TIMESTAMP)", ut.DataHoraPSQL(d, TTipoBanco.FIREBIRD));
        Assert.Equal("'2024-05-31 21:05:09'", ut.DataHoraPSQL(d, TTipoBanco.SQLITE));
        // Only the prefix is asserted, so the Oracle format-mask argument is not pinned here.
        Assert.StartsWith("TO_DATE('31/05/2024 21:05:09'", ut.DataHoraPSQL(d, TTipoBanco.ORACLE));

        // String values are trimmed and embedded quotes doubled before quoting.
        Assert.Equal("'O''Brien'", ut.ConverteValor(typeof(string), " O'Brien ", TTipoBanco.SQLSERVER));
        Assert.Equal("1500.5", ut.ConverteValor(typeof(double), 1500.5, TTipoBanco.ORACLE));
        Assert.Equal("1", ut.ConverteValor(typeof(bool), true, TTipoBanco.SQLSERVER));
        Assert.Equal("'N'", ut.ConverteValor(typeof(bool), false, TTipoBanco.FIREBIRD));
        // DateTime values go through the same literal builder as DataHoraPSQL.
        Assert.Equal(ut.DataHoraPSQL(d, TTipoBanco.SQLSERVER), ut.ConverteValor(typeof(DateTime), d, TTipoBanco.SQLSERVER));

        Assert.Equal("select len(NOME) from CAD_CLIENTE", ut.CompatBanco("select length(NOME) from CAD_CLIENTE", TTipoBanco.SQLSERVER));
        // The length-to-len rewrite applies only to SQL Server.
        Assert.Equal("select length(NOME) from CAD_CLIENTE", ut.CompatBanco("select length(NOME) from CAD_CLIENTE", TTipoBanco.ORACLE));
    }

    [Fact]
    public void CompatBancoReescreveJoinsESubselectsAgregadosParaSQLServer()
    {
        // For SQL Server, every join condition is wrapped in parentheses.
        Assert.Equal("select A.NOME from CAD_CLIENTE A inner join CAD_AGENDA B on (A.CLIENTE = B.CLIENTE) right join CAD_BANDA C on (C.BANDA = B.BANDA) where C.BANDA = 11",
            ut.CompatBanco("select A.NOME from CAD_CLIENTE A inner join CAD_AGENDA B on A.CLIENTE = B.CLIENTE right join CAD_BANDA C on C.BANDA = B.BANDA where C.BANDA = 11", TTipoBanco.SQLSERVER));

        // An aggregate over a correlated subselect becomes a left outer join to derived table T1.
        // The correlation predicate B.CLIENTE = A.CLIENTE moves into the ON clause, B.CLIENTE is
        // added to the derived select, and the aggregated column is aliased VALOR.
        Assert.Equal("select A.NOME, COUNT((T1.VALOR)) QTD from CAD_CLIENTE A  left outer join (select B.CLIENTE,  B.CONTRATO  VALOR from CAD_AGENDA B) T1 on ( T1.CLIENTE = A.CLIENTE)group by A.NOME",
            ut.CompatBanco("select A.NOME, count((select B.CONTRATO from CAD_AGENDA B where B.CLIENTE = A.CLIENTE)) QTD from CAD_CLIENTE A group by A.NOME", TTipoBanco.SQLSERVER));

        // A tabela ligada por "on (...)" dentro do subselect não é tomada pelo alias externo
        Assert.Equal("select A.NOME, SUM((T1.VALOR)) QTD from CAD_CLIENTE A  left outer join (select B.CLIENTE,  B.CONTRATO  VALOR from CAD_AGENDA B left join CAD_CONTRATO C on(C.ID = B.CONTRATO) where C.TIPO = B.TIPO) T1 on ( T1.CLIENTE = A.CLIENTE)group by A.NOME",
            ut.CompatBanco("select A.NOME, sum((select B.CONTRATO from CAD_AGENDA B left join CAD_CONTRATO C on (C.ID = B.CONTRATO) where C.TIPO = B.TIPO and B.CLIENTE = A.CLIENTE)) QTD from CAD_CLIENTE A group by A.NOME", TTipoBanco.SQLSERVER));

        // Reading PRECO_GARANTIA from PEC_ITEM_ESTOQUE is expected to add a reference to
        // PEC_TABELA_PRECO_ITEM under alias ZZY.
        Assert.Contains("PEC_TABELA_PRECO_ITEM ZZY", ut.CompatBanco("select A.ITEM_ESTOQUE, A.PRECO_GARANTIA from PEC_ITEM_ESTOQUE A", TTipoBanco.SQLSERVER));
    }

    [Fact]
    public void ParcelasRespeitamValorMinimo()
    {
        // 100 / 3 ≈ 33.33 is below the 50 minimum, so the count drops to 2 installments of 50.
        TParcela p = ut.BuscaDadosParcela(3, 100, 50, 0);
        Assert.Equal(2, p.Quantidade);
        Assert.Equal(50, p.ValorParcela);

        // 100 / 4 = 25 is under the third argument of 30, yet 4 installments are still expected.
        // The fourth argument changes this outcome.
        p = ut.BuscaDadosParcela(4, 100, 30, 20);
        Assert.Equal(4, p.Quantidade);
        Assert.Equal(25, p.ValorParcela);

        // A requested count of zero still yields one installment.
        Assert.Equal(1, ut.BuscaDadosParcela(0, 100, 0, 0).Quantidade);
    }

    [Fact]
    public void ComprimirEDescomprimir()
    {
        // The accented characters and the dash check that multi-byte text survives the round trip.
        string texto = "{\"Local\":\"Salão Paroquial – Montenegro\"}" + new string('x', 5000);
        Assert.Equal(texto, ut.DescomprimirString(ut.ComprimirString(texto)));
        Assert.Equal("", ut.ComprimirString(null));
    }

    [Fact]
    public void HorarioLocalPeloFusoDoLogin()
    {
        Aplicacao app = Ambiente.NovoApp(TModuloApp.Geral);
        DateTime d = new DateTime(2024, 5, 31, 21, 0, 0);

        // When the login offset equals the machine's own offset, no shift is applied and the SQL
        // column only gets its alias.
        app.Configuracoes.FusoHorario = Utils.FusoHorarioAtual();
        Assert.Equal(d, app.ConverteHoraLocal(d));
        Assert.Equal("A.DTA_INICIO DTA", app.SQLColunaDataLocal("A.DTA_INICIO", "DTA"));
        // When the expression already equals the alias, no "X X" form is produced.
        Assert.Equal("DTA", app.SQLColunaDataLocal("DTA", "DTA"));

        // An offset three hours below the machine's moves 21:00 to 00:00 on the next day. SQL
        // Server gets an equivalent DATEADD of 3 hours.
        app.Configuracoes.FusoHorario = (int.Parse(Utils.FusoHorarioAtual()) - 3).ToString();
        Assert.Equal(d.AddHours(3), app.ConverteHoraLocal((object)d));
        Assert.Equal("01/06/2024 00:00:00", app.ConverteStringDataHoraLocal("31/05/2024 21:00:00"));
        Assert.Equal("DATEADD(hour,3,A.DTA_INICIO) DTA", app.SQLColunaDataLocal("A.DTA_INICIO", "DTA"));
    }
}
