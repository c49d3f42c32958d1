/*
 * Thin wrapper: get and Get both return the text that translate.get gives for the resource index.
 */
using LANDABEX.clases.Traduccion;

namespace ObleLix.Controladores
{
    internal class ControladorTraduccion
    {
        internal ControladorTraduccion()
        {
        }

        internal string get(int _indexResource)
        {
            return Get(_indexResource);
        }

     
        internal string Get(int _indexResource)
        {
            return translate.get(_indexResource);           
        }
    }
}
