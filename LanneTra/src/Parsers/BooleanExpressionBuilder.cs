using System;
using System.Collections.Generic;
using System.Text;

namespace LanneTra.Parsers
{
    /// <summary>
    /// Строит общее логическое выражение из нескольких разнотипных
	/// логических выражений.
	/// </summary>
    public class BooleanExpressionBuilder
    {
		#region Class Data
        /// <summary>
        /// Таблица соответствия между типами логических операторов и
        /// строковыми построителями логических  выражений.
        /// </summary>
        private Dictionary<OperatorType, StringBuilder> buildersMap =
                new Dictionary<OperatorType, StringBuilder>();

        /// <summary>
        /// Таблица соответствия создаваемых префиксов для логических
        /// операторов и типов входных логических выражений.
        /// </summary>
        private Dictionary<OperatorType, String> prefixNamesMap =
                new Dictionary<OperatorType, String>();

        /// <summary>
        /// Таблица соответствия создаваемых постфиксов для логических
        /// операторов и типов входных логических выражений.
        /// </summary>
        private Dictionary<OperatorType, String> postfixNamesMap =
                new Dictionary<OperatorType, String>();
		#endregion
		
		#region Ctor
		/// <summary>
		/// Конструктор по умолчанию. Инициализирует внутренние таблицы
        /// соответствия между типами выражений и префиксами и постфиксами.
		/// </summary>
		public BooleanExpressionBuilder()
		{
			// Добавляем имя (префикс и постфикс) логического оператора "И"
            // в таблицы соответствия.
            AddOperator(OperatorType.And, "", " AND ");

			// Добавляем имя (префикс и постфикс) логического оператора "НЕ"
            // в таблицы соответствия.
			AddOperator(OperatorType.Not, "NOT ", " AND NOT ");

			// Добавляем имя (префикс и постфикс) логического оператора "ИЛИ"
            // в таблицы соответствия.
			AddOperator(OperatorType.Or, "", " OR ");
		}
		#endregion
		
		#region Service Methods
		/// <summary>
	    /// Добавляет логический тип оператора в соответствующие таблицы.
		/// </summary>
		/// <param name="type">Логический тип.</param>
		/// <param name="prefixName">Префикс слова, определяющее логический оператор.</param>
		/// <param name="postfixName">Постфикс слова, определяющее логический оператор.</param>
		private void AddOperator(OperatorType type, String prefixName, String postfixName)
		{
			// Dictionary.Add throws if the same operator type is added twice.
			buildersMap.Add(type, new StringBuilder());
			prefixNamesMap.Add(type, prefixName);
			postfixNamesMap.Add(type, postfixName);
		}

		/// <summary>
		/// Метод проверяет, имеется ли в выражении, соответствующему
		/// логическому типу более чем одна пара операторов.
		/// </summary>
		/// <param name="builderKey">Логический тип оператора.</param>
        /// <returns>Признак наличия в выражении более чем одной
        /// пары операторов.</returns>
		private bool BuilderHasMoreThanOneWord(OperatorType builderKey)
		{
			String builderStr = buildersMap[builderKey].ToString();
			// A postfix appears only between two words, so its presence means the group holds two
			// or more words.
			return builderStr.IndexOf(postfixNamesMap[builderKey]) != -1;
		}

		/// <summary>
		/// Метод проверяет, имеется ли строка в выражении, соответствующем
		/// данному логическому типу.
		/// </summary>
		/// <param name="builderKey">Логический тип оператора.</param>
		///<returns>Признак наличия строки, соответствующей данному
		///логическому типу.</returns>
		private bool BuilderIsNotEmpty(OperatorType builderKey)
		{
			return buildersMap[builderKey].Length > 0;
		}

		/// <summary>
		/// Метод проверяет, необходимо ли добавлять скобки к логическому
		/// выражению. Скобки для выражения необходимы, если выражение состоит
		/// более чем из одной пары операторов и что-то есть в других логических
		/// типах выражений, с которыми будет объединяться данное выражение.
		/// </summary>
		/// <param name="verifiableType">Проверяемый логический тип.</param>
		/// <param name="otherType1">Первый из еще не обработанных логических типов.</param>
		/// <param name="otherType2">Второй из еще не обработанных логических типов.</param>
		/// <returns>Признак необходимости добавления скобок.</returns>
		private bool NecessaryToAddBracketsTo(OperatorType verifiableType,
				OperatorType otherType1, OperatorType otherType2)
		{
			// A group is bracketed only when it has two or more words and at least one other group
			// is non-empty. For example, "a OR b" alone stays bare, but beside "c" it becomes "(a
			// OR b)".
			return BuilderIsNotEmpty(verifiableType) &&
					BuilderHasMoreThanOneWord(verifiableType) &&
					(BuilderIsNotEmpty(otherType1) ||
					BuilderIsNotEmpty(otherType2));
		}

		/// <summary>
		/// Метод добавляет скобки к выражению заданного логического типа.
		/// </summary>
		/// <param name="type">Логический тип выражения.</param>
		private void AttachBrackets(OperatorType type)
		{
			StringBuilder builder = null;
			if (buildersMap.TryGetValue(type, out builder))
			{
				// The bracket goes around the whole group, including the leading "NOT " of the Not
				// group.
				builder.Insert(0, '(');
				builder.Append(')');
			}
		}

		/// <summary>
		/// Метод возвращает первый логический оператор "И", если логические
		/// выражения различного типа не пустые.
		/// </summary>
		/// <returns>Логический оператор "И" или пустая строка.</returns>
		private String GetFirstJoin()
		{
			// The first join is put in only when the And group has text and something follows it.
			if (BuilderIsNotEmpty(OperatorType.And))
			{
				if (BuilderIsNotEmpty(OperatorType.Not) ||
					BuilderIsNotEmpty(OperatorType.Or))
				{
					return postfixNamesMap[OperatorType.And];
				}
			}
			return "";
		}

		/// <summary>
		/// Метод возвращает второй логический оператор "И", если
		/// выражения различного логического типа не пустые.
		/// </summary>
		/// <returns>Логический оператор "И" или пустая строка.</returns>
		private String GetSecondJoin()
		{
			// The second join is put in only when both the Not and Or groups have text. If Not is
			// empty, And is joined straight to Or by the first join.
			if (BuilderIsNotEmpty(OperatorType.Not) &&
				BuilderIsNotEmpty(OperatorType.Or))
			{
				return postfixNamesMap[OperatorType.And];
			}
			return "";
		}

		/// <summary>
		/// Метод проверяет, нужно ли добавлять скобки к выражению
		/// заданного типа.
		/// </summary>
		/// <param name="verifiableType">Проверяемый логический тип.</param>
		/// <param name="otherType1">Первый из еще не обработанных логических типов.</param>
		/// <param name="otherType2">Второй из еще не обработанных логических типов.</param>
		private void AddBrackets(OperatorType verifiableType,
				OperatorType otherType1, OperatorType otherType2)
		{
			if (NecessaryToAddBracketsTo(verifiableType, otherType1, otherType2))
			{
				AttachBrackets(verifiableType);
			}
		}
		#endregion

		#region Global Methods
	    /// <summary>
		/// Метод добавляет строку-выражение в буфер заданного логического типа.
	    /// </summary>
		/// <param name="type">Логический тип.</param>
		/// <param name="word">Строка-выражение.</param>
	    public void AddWordToBuilder(OperatorType type, StringBuilder word)
		{
            if (word == null)
			{
				// Throws NullReferenceException rather than ArgumentNullException.
				throw new NullReferenceException("Input word is null");
			}
			StringBuilder builder = null;
			if (buildersMap.TryGetValue(type, out builder))
			{
				if (builder.Length > 0)
				{
					// The first word gets the prefix; each later word is joined by the postfix.
					// For example, Not with "a" then "b" gives "NOT a AND NOT b".
					builder.Append(postfixNamesMap[type] + word);
				}
				else
				{
					builder.Append(prefixNamesMap[type] + word);
				}
			}
			// очищаем строку со словом для многократного использования
            word.Remove(0, word.Length);
		}

		/// <summary>
		/// Метод строит и возвращает полое выражение, которое состоит из
		/// выражений, разделенных логическими операторами, причем выражения,
		/// для которых необходимо ставить скобки, заключены в скобки.
		/// </summary>
		/// <returns>Общее выражение.</returns>
		public String GetExpression()
		{
			// Brackets are added to the builders themselves, so a second call adds another pair
			// around each group.
			AddBrackets(OperatorType.And, OperatorType.Not, OperatorType.Or);
			AddBrackets(OperatorType.Not, OperatorType.And, OperatorType.Or);
			AddBrackets(OperatorType.Or, OperatorType.And, OperatorType.Not);
			
			// Groups always come in the order And, Not, Or. For example, "x", "NOT y" and "z" give
			// "x AND NOT y AND z".
			return buildersMap[OperatorType.And].ToString() +
					GetFirstJoin() +
					buildersMap[OperatorType.Not].ToString() +
					GetSecondJoin() +
					buildersMap[OperatorType.Or].ToString();
		}
		#endregion
	}
}
