using System;
using CoreFoundation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Jalmebex.PhonoWriter.SpeechEngines.MacNative {

	[BaseType(typeof(NSObject))]
	[Register("MacNativeRecognizer", true)]
	interface MacNativeRecognizer {

		// -(instancetype)initWithLocale:(NSLocale *)locale;
		[Export("initWithLocale:")]
		IntPtr Constructor (NSLocale locale);

		// -(NSArray<MacRecognizerResults *> *)recognizeFromFile:(NSURL *)fileUrl;
		[Export("recognizeFromFile:")]
		MacRecognizerResults[] RecognizeFromFile (NSUrl fileUrl);

		// -(void)cancelRunningTaskIfAny;
		[Export("cancelRunningTaskIfAny")]
		void CancelRunningTaskIfAny ();

		// -(NSString * _Nonnull)sayHelloTo:(NSString * _Nonnull)name;
		[Export("sayHelloTo:")]
		string SayHelloTo (string name);

		// -(void)promptPermissionIfNecessary;
		[Export("promptPermissionIfNecessary")]
		void PromptPermissionIfNecessary ();
	}

	[BaseType(typeof(NSObject))]
	[Register("MacRecognizerResults", true)]
	interface MacRecognizerResults {

		// @property (retain) NSString * _Nullable text;
		[Export("text", ArgumentSemantic.Retain)]
		string Text { get; set; }

		// @property (retain) NSNumber * _Nullable value;
		[Export("value", ArgumentSemantic.Retain)]
		NSNumber Value { get; set; }
	}
}
