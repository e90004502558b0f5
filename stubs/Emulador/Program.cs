// Stand-in do aparelho Android: lê os comandos da entrada padrão e mostra a tela depois de cada um.
using System;

namespace Emulador
{
    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine("Comandos: toca N | digita N texto | data N dd/MM/yyyy | atualiza | volta | retoma | ok | sai");
            Aparelho aparelho = Aparelho.Inicia();
            Console.Write(aparelho.Tela());

            string linha;
            while ((linha = Console.ReadLine()) != null && linha.Trim() != "sai")
            {
                try
                {
                    Console.Write(aparelho.Executa(linha));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("erro: " + ex.Message);
                }
            }
        }
    }
}
