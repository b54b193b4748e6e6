/*
 * Generates C# source for XML-serializable copies of a fixed set of model types. ProcessEntity
 * reads a type's public properties by reflection into a SelmerelXmlEntity, skipping those marked
 * XmlIgnore and keeping any XmlAttribute name. GenerateEntityCode turns that description into a
 * class Xml_<Name> with matching properties, plus From and To methods that copy each property
 * across. Run does this for each listed type and writes every result to its own file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace JaldaLin
{
    public class SelmerelXmlProperty
    {
        public string Name { get; set; }
        public string XmlName { get; set; }
        public string Type { get; set; }
    }

    public class SelmerelXmlEntity
    {
        public string Name { get; set; }
        public List<SelmerelXmlProperty> Properties { get; set; }
    }

    public class XmlDebugger
    { 
        /// <summary>
        /// Returns the AttributeName of the first XmlAttribute on the property, or null when there
        /// is none; GenerateEntityCode uses that null to decide whether to emit the attribute.
        /// </summary>
        string GetXmlName(PropertyInfo pi)
        {
            return pi.GetCustomAttributes(typeof(XmlAttributeAttribute), true)
                        .Select(attribute => attribute as XmlAttributeAttribute)
                        .Select(xa => xa.AttributeName)
                        .FirstOrDefault();
        }

        SelmerelXmlProperty ProcessPropertyInfo(PropertyInfo pi)
        {
            if (Attribute.IsDefined(pi, typeof(XmlIgnoreAttribute)))
                return null;

            // Only the short type name is recorded, without a namespace; for example, an int
            // property is recorded as Int32.
            return new SelmerelXmlProperty {
                Name = pi.Name,
                XmlName = GetXmlName(pi),
                Type = pi.PropertyType.Name,
            };
        }

        public SelmerelXmlEntity ProcessEntity(Type type)
        {
            try
            {
                var result = new SelmerelXmlEntity
                {
                    Name = type.Name,
                    Properties = new List<SelmerelXmlProperty>()
                };
                // Without binding flags, GetProperties lists only public properties.
                var pis = type.GetProperties();
                foreach (var pi in pis)
                {
                    var p = ProcessPropertyInfo(pi);
                    if (p != null)
                        result.Properties.Add(p);
                }
                return result;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Break();
                // A failure returns null instead of a partial entity.
                return null;
            }
        }

        string GenerateEntityCode(SelmerelXmlEntity entity)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var property in entity.Properties)
            {
                if (property.XmlName != null)
                {
                    sb.AppendLine("        [XmlAttribute(\"" + property.XmlName + "\")]");
                }
                // For a property Id of type Int32 with XmlName id, this emits [XmlAttribute("id")]
                // followed by public Int32 Id { get; set; }.
                sb.AppendLine("        public " + property.Type + " " + property.Name + " { get; set; }");
                sb.AppendLine("");
            }

            var from = new StringBuilder();
            // From copies every property from the model into a new Xml_ instance, and To below
            // copies them back, so the generated code needs each listed property to be settable on
            // both sides.
            from.AppendLine("        public static Xml_" + entity.Name + " From(" + entity.Name + " from)\n        {\n            var result = new Xml_" + entity.Name + "();\n");
            foreach (var property in entity.Properties)
            {
                from.AppendLine("            result." + property.Name + " = from." + property.Name + ";");
            }
            from.AppendLine("            return result;\n        }");

            var to = new StringBuilder();
            to.AppendLine("        public " + entity.Name + " To()\n        {\n            var result = new " + entity.Name + "();\n");
            foreach (var property in entity.Properties)
            {
                to.AppendLine("            result." + property.Name + " = this." + property.Name + ";");
            }
            to.AppendLine("            return result;\n        }");

            StringBuilder result = new StringBuilder();
            // Doubled braces in the interpolated string produce literal braces. The three builders
            // are inserted in order: properties, then From, then To.
            result.AppendLine(
$@"using System;
using System.Xml.Serialization;

namespace JaldaLin
{{
    public class Xml_{entity.Name}
    {{
{sb}

{from}

{to}
    }}
}}");
            return result.ToString();
        }

        public void Run()
        {
            try 
            {
                // This list decides which types get converted; adding a type here generates a
                // class for it.
                var types = new Type[] { typeof(SceneProgram), typeof(Target), typeof(LastProgramEntity), typeof(ColorEntity), typeof(ProgramPage), typeof(ProgramEntity), typeof(Layer), typeof(LightEntity), typeof(TargetMap) };
                foreach (var type in types)
                {
                    var entity = ProcessEntity(type);
                    var code = GenerateEntityCode(entity);
                    // Each file is named after the type with a _converted suffix, and WriteAllText
                    // overwrites any existing file.
                    File.WriteAllText(SelmerelFileTools.GenerateXmlClassFilePath(type.GetTypeInfo().Name + "_converted"), code);
                }
                Console.WriteLine("Done");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Break();
            }
        }
    }
}
