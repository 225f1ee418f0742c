/*
 * Tests that drive the inspection form through its view model the way a user would. Each test
 * opens a form, sometimes of a given type and with answers for the dialogs shown while it opens.
 * It then opens a question's answer popup, sets a value and accepts or cancels it. The checks
 * cover the stored answer, which questions are locked, the dialogs shown and the derived questions
 * that are recalculated. Any test that changes server data (`Almacen.Datos`,
 * `PreguntaDelServidor`, `AgregarPregunta`) does so before it opens the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Emulador;
using Rg.Plugins.Popup.Services;
using ValnoTro.Data.Entities;
using ValnoTro.Infrastructure.Views;
using ValnoTro.Popups;
using ValnoTro.ViewModels;
using ValnoTro.Views;
using Xamarin.Forms;
using Xunit;

namespace ValnoTro.Tests
{
    public class FormularioTests : PruebaApp
    {
        [Fact]
        public void CargarElFormularioMuestraSusGruposCerradosYPrecargaLosDatosDeLaOrden()
        {
            // Pages pushed from here on are recorded in this collection, which is later read under
            // a lock.
            var paginas = IniciarMirandoPaginas();
            var formulario = AbrirFormulario(inicio: Ingresar());

            // The form starts with these five groups in this order, every group empty and every
            // group closed.
            Assert.Equal(new[] { "DATOS GENERALES", "CONTROL DE PESO", "DEFECTOS", "FOTOS", "OBSERVACIONES" }, formulario.GroupedForm.Select(g => g.Key.Name));
            Assert.All(formulario.GroupedForm, g => Assert.Empty(g));
            Assert.Equal(new[] { false, false, false, false, false }, formulario.OpenGroup);
            Assert.Empty(formulario.Photos);
            // The loader is looked for among the recorded pages, not the live popup stack, so a
            // loader that has already closed still counts.
            lock (paginas) Assert.Contains(paginas, p => p is LoaderPopup);
            // These values come from the chosen order; questions filled from the order can be
            // locked while others stay editable.
            Assert.Equal("JUAN CARLOS PEREZ LOPEZ", Pregunta(formulario, "Inspector").Respuesta);
            Assert.Equal("FRUTERA DEL LITORAL CIA. LTDA.", Pregunta(formulario, "Exportadora Solicitante").Respuesta);
            Assert.Equal("AGRICOLA DEL PACIFICO S.A.", Pregunta(formulario, "Exportadora Procesada").Respuesta);
            Assert.True(Pregunta(formulario, "Exportadora Procesada").PreguntaBloqueada);
            Assert.True(Pregunta(formulario, "Total Cajas").PreguntaBloqueada);
            Assert.False(Pregunta(formulario, "Placa Camion").PreguntaBloqueada);
            // A new form is given a non-empty remote reference, which photos later copy.
            Assert.False(string.IsNullOrEmpty(formulario.ReferencialRemoto));
        }

        [Fact]
        public void ContenedoresBananoPrecargaYBloqueaLaPresentacionYElProductoElegidos()
        {
            // `elecciones` answer, in order, the presentation and product dialogs that type 17
            // shows while it opens.
            var formulario = AbrirFormulario(17, elecciones: new[] { "MANOS", "BANANO" });

            Assert.Equal("CONTENEDORES BANANO", formulario.Title);
            // Each chosen value is both stored as the answer and locked, so it cannot be changed
            // afterwards.
            Assert.Equal(("MANOS", true), (Pregunta(formulario, "Presentacion").Respuesta, Pregunta(formulario, "Presentacion").PreguntaBloqueada));
            Assert.Equal(("BANANO", true), (Pregunta(formulario, "Producto").Respuesta, Pregunta(formulario, "Producto").PreguntaBloqueada));
            var respuesta = Responder(formulario, "Unidades Inspeccionadas");
            // 5 lies below the allowed range of 8 to 2000, so accepting it shows the range message
            // instead of saving.
            respuesta.ResponseNumeric = "5";
            respuesta.ContestarPreguntaCommand.Execute(null);
            Assert.Equal("Rango de valores permitidos: 8-2000", Dialogo("Unidades Inspeccionadas").Mensaje);
        }

        [Fact]
        public void GanchosPrecargaElProductoElegido()
        {
            // Type 21 asks only for the product, so a single choice is given.
            var formulario = AbrirFormulario(21, elecciones: new[] { "PLATANO" });

            Assert.Equal("PLATANO", Pregunta(formulario, "Producto").Respuesta);
            Assert.Equal("PLATANO", formulario.ProductoSelected);
        }

        [Fact]
        public void CancelarLaPresentacionSeQuedaEnLaBusquedaDeOrdenes()
        {
            // No choice is queued, so the presentation dialog is dismissed without an answer.
            ElegirOrden(20);

            Dialogo("Tipo de Presentación");
            // Cancelling the presentation keeps the order search page on screen and skips the
            // product dialog.
            Esperar(() => Pantalla is BuscadorOrdenInspeccionPage);
            Assert.False(SeMostro("Producto"));
        }

        [Fact]
        public void UnaPreguntaIlegibleAvisaYOcultaElCargador()
        {
            // Clearing `Operacion` on one question of type 24 makes loading that form's questions
            // fail.
            Almacen.Datos.Preguntas.First(p => p.FormularioGkey == 24).Operacion = null;
            ElegirOrden();

            // The error is shown as an alert titled after the form, and the loader popup is then
            // removed while the form page stays.
            Assert.Contains("Ocurrio un error al obtener preguntas", Dialogo("CHECKPOINT LLENO", alerta: true).Mensaje);
            Esperar(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.IsType<FormularioPage>(Pantalla);
        }

        [Fact]
        public void TocarUnGrupoLoAbreYLoCierra()
        {
            var formulario = AbrirFormulario();

            // Tapping a group fills only that group with its 11 questions and marks it open; the
            // other groups stay empty.
            formulario.GroupFormSelectedCommand.Execute(formulario.GroupedForm[1]);
            Assert.Equal(new[] { false, true, false, false, false }, formulario.OpenGroup);
            Assert.Equal(11, formulario.GroupedForm.Single(g => g.Key.Name == "CONTROL DE PESO").Count);
            Assert.Empty(formulario.GroupedForm[0]);

            // Tapping the same group again closes it, leaving every group closed and empty.
            formulario.GroupFormSelectedCommand.Execute(formulario.GroupedForm[1]);
            Assert.All(formulario.OpenGroup, Assert.False);
            Assert.All(formulario.GroupedForm, g => Assert.Empty(g));
        }

        [Fact]
        public void UnaPreguntaBloqueadaAvisa()
        {
            var formulario = AbrirFormulario();
            Tocar(formulario, "Inspector");

            // The message ends with a space; a locked question shows it and opens no answer popup.
            Assert.Equal("Pregunta se encuentra bloqueada ", Dialogo("Inspector").Mensaje);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Theory]
        [InlineData("NO", "SI")]
        [InlineData(null, "NO")]
        public void UnaPreguntaSiNoCambiaAlTocarla(string inicial, string esperada)
        {
            // The server answer is set before the form opens: "NO" toggles to "SI", and no answer
            // toggles to "NO".
            PreguntaDelServidor("Contenedor Sellado").RespuestaDesc = inicial;
            var formulario = AbrirFormulario();
            Tocar(formulario, "Contenedor Sellado");

            Esperar(() => Pregunta(formulario, "Contenedor Sellado").Respuesta == esperada);
            // An answered question gets a green border.
            Assert.Equal("Green", Pregunta(formulario, "Contenedor Sellado").BorderColorState);
        }

        [Fact]
        public void TextoSeGuardaEnMayusculas()
        {
            var formulario = AbrirFormulario();
            var respuesta = Responder(formulario, "Nro. Contenedor");

            Assert.True(respuesta.ShowInputText);
            Assert.False(respuesta.ShowInputNumeric || respuesta.ShowPickerDialog || respuesta.ShowAutocomplete);
            // Leading and trailing spaces are removed and the letters are upper-cased before the
            // text is stored.
            respuesta.ResponseText = " csqu3054383 ";
            Assert.Equal("CSQU3054383", Aceptar(formulario, respuesta));
        }

        [Fact]
        public void UnValorRechazadoMuestraSuMotivoYNoSeGuarda()
        {
            var formulario = AbrirFormulario();
            var respuesta = Responder(formulario, "Nro. Contenedor");
            // This code differs from the accepted "CSQU3054383" only in its last digit, and it is
            // rejected.
            respuesta.ResponseText = "CSQU3054384";
            respuesta.ContestarPreguntaCommand.Execute(null);

            Assert.Equal("Ingrese un codigo de Contenedor, valido.", Dialogo("Nro. Contenedor").Mensaje);
            // A rejected value leaves the stored answer at its empty starting value.
            Assert.Equal("", Pregunta(formulario, "Nro. Contenedor").Respuesta);
        }

        [Fact]
        public void LaHoraSeGuardaConSuFormato()
        {
            var formulario = AbrirFormulario();
            var respuesta = Responder(formulario, "Hora de Llegada");

            Assert.True(respuesta.ShowInputTimePicker);
            respuesta.TimeValue = new TimeSpan(7, 45, 0);
            // The time is stored as hours, minutes and seconds with two digits each: 7:45 becomes
            // "07:45:00".
            Assert.Equal("07:45:00", Aceptar(formulario, respuesta));
        }

        [Fact]
        public void LaFechaSeGuardaComoFechaCorta()
        {
            var formulario = AbrirFormulario(22);
            var respuesta = Responder(formulario, "Fecha de Inspeccion");

            Assert.True(respuesta.ShowInputDatePicker);
            respuesta.ResponseDate = new DateTime(2026, 12, 1);
            // The expected text comes from `ToShortDateString`, so the check holds whatever the
            // current culture is.
            Assert.Equal(new DateTime(2026, 12, 1).ToShortDateString(), Aceptar(formulario, respuesta));
        }

        [Fact]
        public void NumerosYDecimalesRecalculanLasPreguntasDerivadas()
        {
            var formulario = AbrirFormulario();
            var revisadas = Responder(formulario, "Cajas Revisadas");
            Assert.True(revisadas.ShowInputNumeric);
            revisadas.ResponseNumeric = "10";
            Aceptar(formulario, revisadas);
            var rechazadas = Responder(formulario, "Cajas Rechazadas");
            rechazadas.ResponseNumeric = "2";
            Aceptar(formulario, rechazadas);
            var neto = Responder(formulario, "Peso Neto");
            Assert.True(neto.ShowInputDecimal);
            // The decimal is typed with a comma, and the stored answer uses a point instead:
            // "19,5" is stored as "19.5".
            neto.ResponseDecimal = "19,5";
            Assert.Equal("19.5", Aceptar(formulario, neto));

            // Derived questions update after the answer is accepted, so the test waits for the
            // first one. The others are then read: 10 reviewed minus 2 rejected gives 8 approved,
            // and the total follows the reviewed count of 10.
            Esperar(() => Pregunta(formulario, "Peso Promedio").Respuesta == "19.50");
            Assert.Equal("8", Pregunta(formulario, "Cajas Aprobadas").Respuesta);
            Assert.Equal("10", Pregunta(formulario, "Total Cajas").Respuesta);
            Assert.Equal("400.00", Pregunta(formulario, "% Rechazo").Respuesta);
        }

        [Fact]
        public void ElPromedioDejaFueraUnOperandoSinRespuesta()
        {
            // With Peso Bruto unanswered, the average gives the single answered value, 19.50, so
            // the missing operand is neither counted as zero nor added to the divisor.
            PreguntaDelServidor("Peso Bruto").RespuestaDesc = null;
            var formulario = AbrirFormulario();
            Contestar(formulario, "Peso Neto", "19,5");

            Esperar(() => Pregunta(formulario, "Peso Promedio").Respuesta == "19.50");
        }

        [Fact]
        public void UnPesoOCajasFueraDeLoDespachadoSeRechazanSinCambiarLaRespuesta()
        {
            // The added type 17 questions all sit in CONTROL DE PESO, group order 2. Total de
            // Pesos sums only question 170001, and Cajas Procesadas Despachadas starts at 100.
            AgregarPregunta(17, 170001, "Peso Bruto", "CONTROL DE PESO", 2, "decimal");
            AgregarPregunta(17, 170002, "Peso Bruto Orden de Corte", "CONTROL DE PESO", 2, "decimal");
            AgregarPregunta(17, 170003, "Total de Pesos", "CONTROL DE PESO", 2, "decimal", operandos: "170001", operacion: "SUMA");
            AgregarPregunta(17, 170004, "Cajas Procesadas Despachadas", "CONTROL DE PESO", 2, respuesta: "100");
            AgregarPregunta(17, 170005, "Cajas en Planta", "CONTROL DE PESO", 2);
            var formulario = AbrirFormulario(17, elecciones: new[] { "MANOS", "BANANO" });
            Contestar(formulario, "Peso Bruto", "22");
            Contestar(formulario, "Peso Bruto Orden de Corte", "21");
            // 22 from Peso Bruto alone gives a total of 22.00, since the cut-order weight is not
            // one of its operands.
            Esperar(() => Pregunta(formulario, "Total de Pesos").Respuesta == "22.00");

            var peso = Responder(formulario, "Peso Bruto");
            // 20 is below the 21 given for the cut-order weight, so it is rejected.
            peso.ResponseDecimal = "20";
            peso.ContestarPreguntaCommand.Execute(null);
            Assert.Equal("El Peso Bruto No puede ser menor al Peso Bruto Orden de Corte", Dialogo("Peso Bruto").Mensaje);
            var cajas = Responder(formulario, "Cajas en Planta");
            // 150 is not below the 100 dispatched boxes, so it is rejected.
            cajas.ResponseNumeric = "150";
            cajas.ContestarPreguntaCommand.Execute(null);
            Assert.Equal("Cajas en planta debe ser menor a Cajas procesadas despachadas", Dialogo("Cajas en Planta").Mensaje);

            Esperar(() => PopupNavigation.Instance.PopupStack.Count == 0);
            // After both rejections the stored answers are unchanged: the weight stays "22", the
            // sum keeps its two decimals "22.00", and Cajas en Planta keeps its starting "0".
            Assert.Equal(("22", "22.00", "0"), (Pregunta(formulario, "Peso Bruto").Respuesta, Pregunta(formulario, "Total de Pesos").Respuesta, Pregunta(formulario, "Cajas en Planta").Respuesta));
        }

        [Fact]
        public void UnaNovedadSinUBloqueaSoloLasPreguntasDeSuGrupo()
        {
            // Both added questions are in NOVEDADES, group order 3, on type 22; Medida starts with
            // the answer "5".
            AgregarPregunta(22, 220001, "Tipo de Novedad", "NOVEDADES", 3, "texto");
            AgregarPregunta(22, 220002, "Medida", "NOVEDADES", 3, respuesta: "5");
            var formulario = AbrirFormulario(22);
            Contestar(formulario, "Placa Camion", "ABC1234");
            // An answer of "A" clears and locks Medida in the same group, while Placa Camion in
            // another group stays answered and editable.
            Contestar(formulario, "Tipo de Novedad", "A");

            Assert.Equal(("", true), (Pregunta(formulario, "Medida").Respuesta, Pregunta(formulario, "Medida").PreguntaBloqueada));
            Assert.Equal(("ABC1234", false), (Pregunta(formulario, "Placa Camion").Respuesta, Pregunta(formulario, "Placa Camion").PreguntaBloqueada));
            Assert.Equal("A", Pregunta(formulario, "Tipo de Novedad").Respuesta);
        }

        [Fact]
        public void LasEntradasNumericasDeshacenLoQueNoEsNumero()
        {
            var formulario = AbrirFormulario();
            Responder(formulario, "Cajas Revisadas");
            // The numeric and decimal entries are found in the open popup by keyboard: numbers use
            // the numeric keyboard and decimals use the telephone keyboard.
            var entradas = Descendientes(Pantalla).OfType<Entry>().ToList();
            var numero = entradas.Single(e => e.Keyboard == Keyboard.Numeric);
            var numeroDecimal = entradas.Single(e => e.Keyboard == Keyboard.Telephone);

            numero.Text = "12";
            // Typing a non-numeric character, or a second separator, puts back the last valid
            // text: "12" and "3,5".
            numero.Text = "12a";
            numeroDecimal.Text = "3,5";
            numeroDecimal.Text = "3,5.1";

            Assert.Equal(("12", "3,5"), (numero.Text, numeroDecimal.Text));
        }

        [Fact]
        public void UnPickerOfreceElCatalogoDeLaPregunta()
        {
            var formulario = AbrirFormulario();
            var respuesta = Responder(formulario, "Tipo de Caja");

            Assert.True(respuesta.ShowPickerDialog);
            // The picker lists this question's catalog in this order and stores the chosen long
            // text.
            Assert.Equal(new[] { "208", "22XU", "2502" }, respuesta.PickerCatalogoOptions.Items.Select(i => i.TextoLargo));
            respuesta.PickerSelection = respuesta.PickerCatalogoOptions.Items.Single(i => i.TextoLargo == "22XU");
            Assert.Equal("22XU", Aceptar(formulario, respuesta));
        }

        [Fact]
        public void UnDefectoOfreceUnaCantidad()
        {
            var formulario = AbrirFormulario();
            var respuesta = Responder(formulario, "Defecto SC");

            Assert.True(respuesta.ShowPickerDialog);
            // A defect offers quantities from 0 to 100 inclusive, which is 101 items.
            Assert.Equal(Enumerable.Range(0, 101).Select(i => i.ToString()), respuesta.PickerCatalogoOptions.Items.Select(i => i.TextoLargo));
            respuesta.PickerSelection = respuesta.PickerCatalogoOptions.Items.Single(i => i.TextoLargo == "5");
            Assert.Equal("5", Aceptar(formulario, respuesta));
        }

        [Fact]
        public void LasAbreviaturasSeUnenConGuion()
        {
            var formulario = AbrirFormulario();
            var respuesta = Responder(formulario, "Daños");

            Assert.True(respuesta.ShowListAbreviaturasDanios);
            // The selected codes are joined with "-" and no spaces.
            foreach (var item in respuesta.ListMultipleSelect.Where(i => i.OpcionCodigo == "AB" || i.OpcionCodigo == "OX"))
                item.IsSelected = true;
            Assert.Equal("AB-OX", Aceptar(formulario, respuesta));
        }

        [Fact]
        public void TipoFiltroAdmiteUnTuboYUnaOpcion()
        {
            var formulario = AbrirFormulario();
            var respuesta = Responder(formulario, "Tipo Filtro");
            // Tipo Filtro joins its selections with " - " and lists BOLSA before TUBO 1.
            foreach (var item in respuesta.ListMultipleSelect.Where(i => i.OpcionCodigo == "TUBO 1" || i.OpcionCodigo == "BOLSA"))
                item.IsSelected = true;
            Assert.Equal("BOLSA - TUBO 1", Aceptar(formulario, respuesta));

            respuesta = Responder(formulario, "Tipo Filtro");
            // Selecting every TUBO option breaks the one-tube limit, and accepting shows an alert
            // instead of saving.
            foreach (var item in respuesta.ListMultipleSelect.Where(i => i.OpcionCodigo.StartsWith("TUBO")))
                item.IsSelected = true;
            respuesta.ContestarPreguntaCommand.Execute(null);
            Assert.Equal("No se puede escoger mas de un TUBO ", Dialogo("Alerta").Mensaje);
        }

        [Fact]
        public void ElAutocompletadoTomaLaOpcionElegida()
        {
            var formulario = AbrirFormulario();
            var respuesta = Responder(formulario, "Naviera");

            Assert.True(respuesta.ShowAutocomplete);
            // Choosing option NV02 stores its description, not its code.
            respuesta.SelectionChangeCommand.Execute(respuesta.AutocompleteCatalogOptions.Single(c => c.OpcionCodigo == "NV02"));
            Assert.Equal("LINEA MARITIMA DEL SUR", Aceptar(formulario, respuesta));
        }

        [Fact]
        public void LasOpcionesDeLavadoSeEligenEnSuHojaYEnLaLista()
        {
            var formulario = AbrirFormulario(21, elecciones: new[] { "BANANO" });
            // "SI" answers the action sheet shown when Lavado de Racimo is tapped; the popup
            // appears only after that, so the test waits for its accept button.
            Telefono.Respuestas.Enqueue("SI");
            Tocar(formulario, "Lavado de Racimo");
            var respuesta = PaginaConVM<RespuestaPopupViewModel>();
            Esperar(() => respuesta.ShowAceptarButton);

            // The action sheet has a cancel button, no destruction button, then the SI and NO
            // options.
            Assert.Equal(new[] { "Cancelar", null, "SI", "NO" }, Dialogo("Lavado de Racimo").Botones);
            foreach (var item in respuesta.ListMultipleSelect.Where(i => i.OpcionCodigo == "CLORO" || i.OpcionCodigo == "BANASPAR"))
                item.IsSelected = true;
            Assert.Equal("CLORO-BANASPAR", Aceptar(formulario, respuesta));
        }

        [Fact]
        public void CancelarElPopupNoCambiaLaRespuesta()
        {
            var formulario = AbrirFormulario();
            var respuesta = Responder(formulario, "Placa Camion");
            respuesta.ResponseText = "ABC1234";
            // Cancelling discards the typed text: the popup closes, the answer stays empty and the
            // form page remains.
            respuesta.CancelarPreguntaCommand.Execute(null);

            Esperar(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.Equal("", Pregunta(formulario, "Placa Camion").Respuesta);
            Assert.IsType<FormularioPage>(Pantalla);
        }
    }
}
