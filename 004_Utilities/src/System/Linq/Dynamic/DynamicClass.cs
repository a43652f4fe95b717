/*
 * Builds a text form for generated subclasses, listing each public instance property of the
 * runtime type as name=value inside braces.
 */
namespace System.Linq.Dynamic {
    using System.Reflection;
    using System.Text;

    public abstract class DynamicClass {
        public override string ToString() {
            PropertyInfo[] props = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            for (int i = 0; i < props.Length; i++) {
                // The separator goes before every entry but the first, so properties A=1 and B=x
                // give {A=1, B=x}.
                if (i > 0) sb.Append(", ");
                sb.Append(props[i].Name);
                sb.Append("=");
                sb.Append(props[i].GetValue(this, null));
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
