/*
 * Gives runtime-generated subclasses a readable ToString of the form {Name=value, ...} over their
 * public instance properties, found by reflection. DynamicOrdering pairs a selector expression
 * with an ascending or descending flag.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Linq;
using System.Text;

namespace System.Linq.Dynamic
{
    public abstract class DynamicClass
    {
        public override string ToString()
        {
            PropertyInfo[] props = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            for (int i = 0; i < props.Length; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(props[i].Name);
                sb.Append("=");
                // A null value appends nothing, giving for example "{A=1, B=}".
                sb.Append(props[i].GetValue(this, null));
            }
            sb.Append("}");
            return sb.ToString();
        }
    }

    class DynamicOrdering
    {
        public Expression Selector;
        public bool Ascending;
    }
}
