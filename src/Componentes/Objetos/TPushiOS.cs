/*
 * iOS push payload: TPushiOS wraps aps, which wraps the alert title and body.
 */
namespace Componentes
{
    public class TAlert
    {
        public string title;
        public string body;
    }

    public class TAps
    {
        public TAlert alert;
        public int badge;
        public int contentavailable;
        public int mutablecontent;
        public string category;
        public string sound;
    }

    public class TPushiOS
    {
        /// <summary>
        /// Created up front so aps fields can be set directly; its alert stays null until assigned.
        /// </summary>
        public TAps aps = new TAps();
        public string urlImagem;
        public string idEmpresa;
        public string json;
    }

}
