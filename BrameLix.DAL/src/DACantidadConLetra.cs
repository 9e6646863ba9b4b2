using System;

namespace BrameLix.DAL
{
	/// <summary>
	/// Convierte una cantidad a su texto en español (cantidad con letra)
	/// </summary>
	public class DACantidadConLetra
	{
		private static readonly string[] unidades = { "cero", "uno", "dos", "tres", "cuatro", "cinco", "seis", "siete", "ocho", "nueve",
			"diez", "once", "doce", "trece", "catorce", "quince", "dieciséis", "diecisiete", "dieciocho", "diecinueve",
			"veinte", "veintiuno", "veintidós", "veintitrés", "veinticuatro", "veinticinco", "veintiséis", "veintisiete", "veintiocho", "veintinueve" };
		private static readonly string[] decenas = { "", "", "", "treinta", "cuarenta", "cincuenta", "sesenta", "setenta", "ochenta", "noventa" };
		private static readonly string[] centenas = { "", "ciento", "doscientos", "trescientos", "cuatrocientos", "quinientos",
			"seiscientos", "setecientos", "ochocientos", "novecientos" };

		//Máscara de la parte decimal: los ceros iniciales son los dígitos, lo demás se copia (ej. "00/100")
		public string MascaraSalidaDecimal { get; set; } = "00/100";
		//Texto entre la parte entera y la decimal
		public string SeparadorDecimalSalida { get; set; } = "con";
		//Escribe "un" en lugar de "uno" al final de la parte entera (21 = "veintiún")
		public bool ApocoparUnoParteEntera { get; set; }

		public string ToCustomCardinal(decimal numero)
		{
			int digitos = 0;
			while (digitos < MascaraSalidaDecimal.Length && MascaraSalidaDecimal[digitos] == '0') digitos++;
			numero = Math.Round(Math.Abs(numero), digitos);
			decimal entero = Math.Truncate(numero);
			decimal fraccion = (numero - entero) * (decimal)Math.Pow(10, digitos);

			string texto = Convertir((long)entero);
			if (ApocoparUnoParteEntera)
			{
				if (texto.EndsWith("veintiuno")) texto = texto.Substring(0, texto.Length - 9) + "veintiún";
				else if (texto.EndsWith("uno")) texto = texto.Substring(0, texto.Length - 1);
			}
			string decimales = ((long)fraccion).ToString(new string('0', Math.Max(digitos, 1))) + MascaraSalidaDecimal.Substring(digitos);
			return (texto + " " + SeparadorDecimalSalida + " " + decimales).Replace("  ", " ").Trim();
		}

		private static string Convertir(long numero)
		{
			if (numero < 30) return unidades[numero];
			if (numero < 100) return decenas[numero / 10] + (numero % 10 == 0 ? "" : " y " + unidades[numero % 10]);
			if (numero < 1000) return numero == 100 ? "cien" : centenas[numero / 100] + (numero % 100 == 0 ? "" : " " + Convertir(numero % 100));
			if (numero < 1000000) return Grupo(numero / 1000, "mil", "mil") + (numero % 1000 == 0 ? "" : " " + Convertir(numero % 1000));
			if (numero < 1000000000000) return Grupo(numero / 1000000, "millón", "millones") + (numero % 1000000 == 0 ? "" : " " + Convertir(numero % 1000000));
			return Grupo(numero / 1000000000000, "billón", "billones") + (numero % 1000000000000 == 0 ? "" : " " + Convertir(numero % 1000000000000));
		}

		//Un grupo de miles o millones: "uno" se apocopa delante del nombre del grupo
		private static string Grupo(long cantidad, string singular, string plural)
		{
			if (cantidad == 1) return singular == "mil" ? "mil" : "un " + singular;
			string texto = Convertir(cantidad);
			if (texto.EndsWith("veintiuno")) texto = texto.Substring(0, texto.Length - 9) + "veintiún";
			else if (texto.EndsWith("uno")) texto = texto.Substring(0, texto.Length - 1);
			return texto + " " + plural;
		}
	}
}
