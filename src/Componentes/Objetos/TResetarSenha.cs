/*
 * Login, domain and new password for a password reset.
 */
namespace Componentes
{
    public class TResetarSenha
    {
        public string Login        ;  
        public  string  Dominio    ;  
        public string NovaSenha   ;
    }
}
