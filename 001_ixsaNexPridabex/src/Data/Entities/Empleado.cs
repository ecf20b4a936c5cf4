/*
 * Adds a display name helper to the employee row, along with the weekly schedule and commission
 * lists and a female flag mirrored from Sexo. NombreCompleto is an extension method on
 * EmpleadoRow, so it also works on Empleado and can be called on a null reference.
 */
using System.Collections.Generic;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Desgraciadamente es muy habitual combinar nombre y apellido cuando se muestra el
    /// nombre de una persona, en lugar de cambiar el enfoque de la persona poniendo, por
    /// ejemplo, Apellidos, Nombre.
    /// </summary>
    public static class EmpleadoRowExtensions
    {
        public static string NombreCompleto(this EmpleadoRow empleado)
        {
            // A null input returns string.Empty, so callers can format a missing employee without
            // checking first.
            if (empleado == null)
                return string.Empty;

            // The surnames are appended after one space only when present. Nombre "A" with
            // Apellidos "B" gives "A B", while empty Apellidos gives just "A". Nombre is returned
            // as it is, even when null.
            return (string.IsNullOrEmpty(empleado.Apellidos)) ? empleado.Nombre : empleado.Nombre + " " + empleado.Apellidos;
        }
    }

    /// <summary>
    /// Modelo usado para crear y/o modificar trabajadores. Básicamente ofrecemos propiedades del
    /// trabajador y para el origen la plantilla para sacar y activar sólamente los campos activos
    /// del trabajador.
    /// </summary>
    public class Empleado : EmpleadoRow
    {
        /// <summary>
        /// Horario semanal del empleado.
        /// </summary>
        private List<EmpleadoHorarioRow> _horario;

        /// <summary>
        /// Informaciñon sobre las comisiones del empleado.
        /// </summary>
        private List<EmpleadoComisionRow> _comisiones;

        /// <summary>
        /// Obtiene o establece los citerios horarios para el empleado.
        /// </summary>
        public List<EmpleadoHorarioRow> Horario
        {
            get
            {
                return _horario;
            }
            set
            {
                _horario = value;
            }
        }

        /// <summary>
        /// Obtiene o establece la comisiones a aplicar para el empleado.
        /// </summary>
        public List<EmpleadoComisionRow> Comisiones
        {
            get
            {
                return _comisiones;
            }
            set
            {
                _comisiones = value;
            }
        }


        /// <summary>
        /// Inverts the inherited Sexo flag in both directions, so Sexo false reads as SexoMujer
        /// true.
        /// </summary>
        public bool SexoMujer
        {
            get
            {
                return !Sexo;
            }
            set
            {
                Sexo = !value;
            }
        }
    }
}
