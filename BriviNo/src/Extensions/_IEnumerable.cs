using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace BriviNo.Extensions {
	/// <summary>
	/// 시퀀스 형식의 객체들에 대한 확장 메서드 클래스.
	/// </summary>
	public static class _IEnumerable {
		/// <summary>
		/// <para>시퀀스의 각 요소에 대해 작업을 수행한다.</para>
		///  <para>Performs a task on each element of the source sequence.</para>
		/// </summary>
		/// <typeparam name="T">요소의 형식, Type of element.</typeparam>
		/// <param name="source">시퀀스, source sequence.</param>
		/// <param name="action">각 요소에 대한 작업, Performs a task on each element.</param>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
			foreach(T item in source) action(item);
		}
		/// <summary>
		/// 시퀀스 비교를 확장한 비교 메서드.<br/>
		/// 모두 NULL이거나, 모두 NULL이 아니고 시퀀스가 같으면 참.
		/// </summary>
		/// <typeparam name="TSource">요소의 형식.</typeparam>
		/// <param name="first">첫 번째 시퀀스.</param>
		/// <param name="second">두 번째 시퀀스.</param>
		public static bool SequenceEqualEx<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second) {
			// Reference equality covers both null and the same instance; a single null gives
			// false.
			return (first == second) ||
				(first != null && second != null && first.SequenceEqual(second));
		}

		/// <summary>
		/// Swap of Aggregate(Max, Min, Sum, Avg) method.<br/>
		/// It means the Aggregate method permutated as element/extractor.<br/>
		/// Returns element having minimum value extracted by extractor function.
		/// </summary>
		/// <typeparam name="T">유형, Type.</typeparam>
		/// <typeparam name="TComponent">
		/// 비교에 사용될 값의 형식.<br/>
		/// Type of comparable value.
		/// </typeparam>
		/// <param name="_Source">시퀀스, Source.</param>
		/// <param name="_Extractor">
		/// 비교를 위한 값을 추출하는 함수.<br/>
		/// Function to evaluate a element.
		/// </param>
		public static T MinBy<T, TComponent>(this IEnumerable<T> _Source, Func<T, TComponent> _Extractor)
			where TComponent : IComparable<TComponent> {
			// Throws InvalidOperationException on an empty source. The source is enumerated twice
			// (here and in Skip), so it must yield the same items on each pass.
			T _Res = _Source.First();
			TComponent _Minvalue = _Extractor(_Res);
			foreach(var item in _Source.Skip(1)) {
				var _value = _Extractor(item);
				// Strict less-than keeps the earliest item on ties; for values 3, 1, 1 the second
				// item wins.
				if(_value.CompareTo(_Minvalue) < 0) {
					_Minvalue = _value;
					_Res = item;
				}
			}
			return _Res;
		}
		public static T MaxBy<T, TComponent>(this IEnumerable<T> _Source, Func<T, TComponent> _Extractor)
			where TComponent : IComparable<TComponent> {
			T _Res = _Source.First();
			TComponent _Maxvalue = _Extractor(_Res);
			foreach(var item in _Source.Skip(1)) {
				var _value = _Extractor(item);
				// Strict greater-than keeps the earliest maximum on ties, matching MinBy; empty
				// input throws here as well.
				if(0 < _value.CompareTo(_Maxvalue)) {
					_Maxvalue = _value;
					_Res = item;
				}
			}
			return _Res;
		}
	}
}
