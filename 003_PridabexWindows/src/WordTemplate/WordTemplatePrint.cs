using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text.RegularExpressions;

namespace Pridabex.Windows.WordTemplate
{
    /// <summary>
    /// Fills a client's Word (.docx) template and prints it. In the template's text, {Field} is
    /// replaced by the client's property of that name (such as {Nombre} or {TelefonoMovil}) and
    /// {Concepto} by the technical record's value for that concept. A placeholder must be typed in
    /// one go, so that Word keeps it in a single run of text. Unknown placeholders are left as they
    /// are.
    /// </summary>
    public static class WordTemplatePrint
    {
        public static void GenerateDocument(Cliente cliente, List<Ficha> ficha, string plantilla, bool imprimir)
        {
            var valores = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var propiedad in typeof(Cliente).GetProperties())
            {
                if (propiedad.GetIndexParameters().Length == 0)
                    valores[propiedad.Name] = Convert.ToString(propiedad.GetValue(cliente), CultureInfo.CurrentCulture);
            }
            foreach (var linea in ficha)
            {
                if (!string.IsNullOrEmpty(linea.Concepto))
                    valores[linea.Concepto] = linea.Valor;
            }

            string documento = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(plantilla) + "_" + Guid.NewGuid().ToString("N") + ".docx");
            File.Copy(plantilla, documento);

            using (var zip = new ZipArchive(File.Open(documento, FileMode.Open), ZipArchiveMode.Update))
            {
                ZipArchiveEntry entry = zip.GetEntry("word/document.xml");
                string xml;
                using (var reader = new StreamReader(entry.Open()))
                    xml = reader.ReadToEnd();

                xml = Regex.Replace(xml, @"\{([^{}<>]+)\}", m =>
                {
                    string valor;
                    return valores.TryGetValue(m.Groups[1].Value.Trim(), out valor) ? SecurityElement.Escape(valor ?? string.Empty) : m.Value;
                });

                entry.Delete();
                using (var writer = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
                    writer.Write(xml);
            }

            // The program registered for .docx prints it, or opens it for the user.
            Process.Start(new ProcessStartInfo(documento) { Verb = imprimir ? "print" : "open", UseShellExecute = true });
        }
    }
}
