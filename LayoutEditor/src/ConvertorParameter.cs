/*
 * Bundles a target control type, which starts as None, with a transform data object that is
 * created empty.
 */
using NovaPDFComponent.LayoutComponentNamespace;

namespace LayoutEditor
{
    class ConvertorParameter
    {
        public ConvertorParameter()
        {
            Target = UserControlType.None;
            TransformGroupData = new TransformGroupData();
        }

        public UserControlType Target { get; set; }

        public TransformGroupData TransformGroupData { get; set; }
    }
}
